/*
 * Carries the five text fields and the operator dictionary of a task fuzzy search key across the
 * protobuf-net boundary. It converts both ways with TaskFuzzySearchKey, using a copying
 * constructor on each side and implicit operators that map null to null. ToString joins the
 * non-empty parts into one search text.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.DataInterface.Search
{
    [ProtoContract]
    public class DITaskFuzzySearchKey
    {
        private string _name;
        private string _SN;
        private string _owner;
        private string _location;
        private string _note;

        /// <summary>
        /// Stays null when the object is built by the parameterless constructor, which is the one
        /// deserialization uses; only the five-argument constructor starts it as an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, int> _operatorDic = null;

        [ProtoMember(1)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        [ProtoMember(2)]
        public string SN
        {
            get { return _SN; }
            set { _SN = value; }
        }
        [ProtoMember(3)]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        [ProtoMember(4)]
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }
        [ProtoMember(5)]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }
        /// <summary>
        /// OverwriteList makes deserialization replace any existing dictionary contents instead of
        /// appending to them.
        /// </summary>
        [ProtoMember(6, IsRequired = true, OverwriteList = true)]
        public Dictionary<string, int> OperatorDic
        {
            get { return _operatorDic; }
            set { _operatorDic = value; }
        }

        #region


        public DITaskFuzzySearchKey()
        {
        }

        public DITaskFuzzySearchKey(string name, string sn, string owner, string location, string note)
        {
            this.Name = name;
            this.SN = sn;
            this.Owner = owner;
            this.Location = location;
            this.Note = note;
            this.OperatorDic = new Dictionary<string,int>();
        }

        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(Name))
            {
                strBuilder.AppendFormat("{0}\u00A0", Name);
            }
            if (!string.IsNullOrEmpty(SN))
            {
                strBuilder.AppendFormat("{0}\u00A0", SN);
            }
            if (!string.IsNullOrEmpty(Owner))
            {
                strBuilder.AppendFormat("{0}\u00A0", Owner);
            }
            if (!string.IsNullOrEmpty(Location))
            {
                strBuilder.AppendFormat("{0}\u00A0", Location);
            }
            if (!string.IsNullOrEmpty(Note))
            {
                strBuilder.AppendFormat("{0}\u00A0", Note);
            }
            if (OperatorDic != null && OperatorDic.Keys != null && OperatorDic.Keys.Count > 0)
            {
                foreach (var item in OperatorDic.Keys)
                {
                    strBuilder.AppendFormat("{0}\u00A0", item);
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// The argument must not be null; the implicit operator below handles the null case before
        /// calling here.
        /// </summary>
        public DITaskFuzzySearchKey(TaskFuzzySearchKey info)
        {
            Name = info.Name;
            SN = info.SN;
            Owner = info.Owner;
            Location = info.Location;
            Note = info.Note;
            OperatorDic = info.OperatorDic;
        }
        #endregion

        #region 类型转换操作符重载

        public static implicit operator TaskFuzzySearchKey(DITaskFuzzySearchKey diInfo)
        {
            return diInfo == null ? null : new TaskFuzzySearchKey(diInfo);
        }

        public static implicit operator DITaskFuzzySearchKey(TaskFuzzySearchKey info)
        {
            return info == null ? null : new DITaskFuzzySearchKey(info);
        }
        #endregion
    }
}
