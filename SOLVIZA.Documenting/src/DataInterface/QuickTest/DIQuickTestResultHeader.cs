/*
 * Holds the summary of one quick test result: which instrument was tested, its category, who ran
 * the test and when. Every property only reads or writes its backing field with no checks, so null
 * strings and default values pass through unchanged.
 */
using System;

using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.DataInterface.QuickTest
{
    public class DIQuickTestResultHeader
    {
        #region member field

        private Guid _ID;
        private string _name;
        private string _sn;
        private InstrumentCategory _category;
        /// <summary>
        /// Filled from the constructor's person argument.
        /// </summary>
        private string _operator;
        private DateTime _executeDateTime;

        #endregion

        #region property
        
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string SN
        {
            get { return _sn; }
            set { _sn = value; }
        }

        public SOLVIZA.Documenting.Common.InstrumentCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        public DateTime ExecuteDateTime
        {
            get { return _executeDateTime; }
            set { _executeDateTime = value; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// The only constructor, so every value must be supplied up front; each one goes through
        /// its property setter.
        /// </summary>
        public DIQuickTestResultHeader(Guid id,
            string name,
            string sn,
            InstrumentCategory category,
            string person,
            DateTime executeDate)
        {
            ID = id;
            Name = name;
            SN = sn;
            Category = category;
            // The person argument becomes the Operator property.
            Operator = person;
            ExecuteDateTime = executeDate;
        }

        #endregion
    }
}
