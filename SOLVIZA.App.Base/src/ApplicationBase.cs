/*
 * Gives application plug-ins a base that stores the index, name and images, reports Enable as
 * true, and does nothing on Open and FactoryRestore, so a subclass overrides only what it needs.
 */
using System;
using System.Drawing;
using XmasCE.Application.Core;

namespace SOLVIZA.App.Base
{
    public abstract class ApplicationBase : IApplication
    {

        private int _Index = 0;
        public virtual int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        private string _AppName;
        public virtual string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }

        private Image _AppImage;
        public virtual Image AppImage
        {
            get { return _AppImage; }
            set { _AppImage = value; }
        }

        private Image _AppActiveImage;
        public virtual Image AppActiveImage
        {
            get { return _AppActiveImage; }
            set { _AppActiveImage = value; }
        }


        /// <summary>
        /// Returns true unless overridden; LoadApps adds a created application to its list only
        /// when this is true.
        /// </summary>
        public virtual bool Enable
        {
            get
            {
                return true;
            }
        }

        public virtual void Open()
        {

        }

        public virtual void FactoryRestore(CalibrationRole role)
        {

        }
    }
}
