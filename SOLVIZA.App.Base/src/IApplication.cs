/*
 * Contract each plug-in exposes to the loader: a name and images, an Index the loader sets, an
 * Enable filter, Open, and FactoryRestore.
 */
using System;
using System.Drawing;
using XmasCE.Application.Core;

namespace SOLVIZA.App.Base
{
    public interface IApplication
    {
        string AppName
        {
            get;
        }

        Image AppImage
        {
            get;
        }

        Image AppActiveImage
        {
            get;
        }

        void Open();

        int Index
        {
            get;set;
        }

        bool Enable
        {
            get;
        }


        void FactoryRestore(CalibrationRole role);
    }

}
