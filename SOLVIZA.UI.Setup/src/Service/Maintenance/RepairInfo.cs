/*
 * Holds one repair record: a short summary, the operator, the repair date and the work done, with
 * a Guid that identifies the record. Every new instance gets a fresh Guid, which callers may
 * overwrite through Id, and ToString returns that Guid's text.
 */
using System;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    public class RepairInfo
    {
        public RepairInfo()
        {
            // Both constructors end up here, so no record starts with an empty Guid.
            this._id = Guid.NewGuid();
        }

        public RepairInfo(String briefInfo, String person, DateTime date, String content)
            :this()
        {
            this._briefInfo = briefInfo;
            this._operator = person;
            this._repairDate = date;
            this._repairContent = content;
        }

        public Guid Id
        {
            get
            {
                return _id;
            }
            // Lets callers replace the generated Guid with one they already hold.
            set
            {
                _id = value;
            }
        }

        public String BriefInfo
        {
            get
            {
                return _briefInfo;
            }
            set
            {
                _briefInfo = value;
            }
        }

        public String Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
            }
        }

        public DateTime RepairDate
        {
            get
            {
                return _repairDate;
            }
            set
            {
                _repairDate = value;
            }
        }

        public String RepairContent
        {
            get
            {
                return _repairContent;
            }
            set
            {
                _repairContent = value;
            }
        }

        public override string ToString()
        {
 	        // Returns the Guid text, not the summary, so any control that shows this object
 	        // through ToString displays the Id.
 	        return this.Id.ToString();
        }

        private Guid _id;

        private String _briefInfo;

        private String _operator;

        private DateTime _repairDate;

        private String _repairContent;
    }
}
