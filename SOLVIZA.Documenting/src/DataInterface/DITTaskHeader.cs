/*
 * Serializable header record for a document task. It holds fourteen plain fields as protobuf
 * members and exposes a read-only IDocumentItem view that maps the item-level properties onto
 * those fields. Callers either fill it through the full constructor or let protobuf-net create it
 * with the empty constructor and set members by tag. No value is checked or derived on the way in,
 * so each interface getter returns whatever was last stored. A header always reports zero child
 * tasks and zero child groups.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.DataInterface
{
    /// <summary>
    /// 内容项
    /// </summary>
    [ProtoContract]
    public class DITTaskHeader : IDocumentItem
    {
        /// <summary>
        /// Backing fields for the serialized properties below. Each is read and written only
        /// through its property, so a getter returns exactly what was last set or deserialized.
        /// </summary>
        private Guid _id;
        private string _name;
        private string _sn;
        private string _note;
        private string _owner;
        private string _location;
        private string _model;
        private CreationFlag _creationFlag;
        private InstrumentCategory _category;
        private DateTime _createTime;
        private DateTime _updateTime;
        private int _resultCount;
        private Guid _groupID;
        private string _searchKey;

        #region Interface
        /// <summary>
        /// 唯一标识
        /// </summary>
        public Guid ItemID
        {
            // The interface members are pass-throughs to the serialized properties. ItemID
            // therefore always equals ID, and a change to ID shows here at once; the same holds
            // for the name, category, creation time and SN members below.
            get { return ID; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string ItemName
        {
            get { return Name; }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public InstrumentCategory ItemCategory
        {
            get { return Category; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime ItemCreationTime
        {
            get { return CreateTime; }
        }
        /// <summary>
        /// 实例编号
        /// </summary>
        public string ItemSN
        {
            get { return SN; }
        }
        /// <summary>
        /// 子项目数
        /// </summary>
        public int ItemChildTaskCount
        {
            // Fixed at zero: a header never reports child tasks, even when ResultCount holds, say,
            // 5.
            get { return 0; }
        }
        /// <summary>
        /// 子组数
        /// </summary>
        public int ItemChildGroupCount
        {
            // Also fixed at zero and independent of GroupID, so a header that belongs to a group
            // is still not reported as the parent of one.
            get { return 0; }
        }
        #endregion

        #region Property
        /// <summary>
        /// 标识
        /// </summary>
        [ProtoMember(1)]
        public Guid ID
        {
            // ProtoMember numbers 1 to 14 identify each field in stored data. Renumbering or
            // reusing a number would load saved headers into the wrong properties, while renaming
            // a property leaves the stored form unchanged.
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        [ProtoMember(2)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 实例编号
        /// </summary>
        [ProtoMember(3)]
        public string SN
        {
            get { return _sn; }
            set { _sn = value; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [ProtoMember(4)]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        /// <summary>
        /// 开具方
        /// </summary>
        [ProtoMember(5)]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// 校验地点
        /// </summary>
        [ProtoMember(6)]
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// 系列号
        /// </summary>
        [ProtoMember(7)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// 建立方式
        /// </summary>
        [ProtoMember(8)]
        public CreationFlag CreationFlag
        {
            get { return _creationFlag; }
            set { _creationFlag = value; }
        }

        /// <summary>
        /// 仪器类型
        /// </summary>
        [ProtoMember(9)]
        public InstrumentCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ProtoMember(10)]
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        [ProtoMember(11)]
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

        /// <summary>
        /// 校验次数
        /// </summary>
        [ProtoMember(12)]
        public int ResultCount
        {
            get { return _resultCount; }
            set { _resultCount = value; }
        }

        /// <summary>
        /// 组编号
        /// </summary>
        [ProtoMember(13)]
        public Guid GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }

        /// <summary>
        /// 关键字
        /// </summary>
        [ProtoMember(14)]
        public string SearchKey
        {
            get { return _searchKey; }
            set { _searchKey = value; }
        }

        #endregion    //Property


        #region Constructors
        /// <summary>
        /// 内容项
        /// </summary>
        public DITTaskHeader()
        {

        }
        /// <summary>
        /// 内容项
        /// </summary>
        /// <param name="id">标识</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        /// <param name="note">备注</param>
        /// <param name="owner">开具方</param>
        /// <param name="location">校验地点</param>
        /// <param name="model">系列号</param>
        /// <param name="creationFlag">建立方式</param>
        /// <param name="category">仪器类型</param>
        /// <param name="createTime">创建时间</param>
        /// <param name="updateTime">更新时间</param>
        /// <param name="resultCount">校验次数</param>
        /// <param name="groupID">组编号</param>
        /// <param name="searchKey">关键字</param>
        public DITTaskHeader(
            Guid id,
            string name,
            string sn,
            string note,
            string owner,
            string location,
            string model,
            CreationFlag creationFlag,
            InstrumentCategory category,
            DateTime createTime,
            DateTime updateTime,
            int resultCount,
            Guid groupID,
            string searchKey
        )
        {
            // Assigns each argument straight to its property with no checks, so null strings and
            // default Guid or DateTime values are stored as given. The parameter list runs in the
            // same order as the tags, 1 to 14.
            this.ID = id;
            this.Name = name;
            this.SN = sn;
            this.Note = note;
            this.Owner = owner;
            this.Location = location;
            this.Model = model;
            this.CreationFlag = creationFlag;
            this.Category = category;
            this.CreateTime = createTime;
            this.UpdateTime = updateTime;
            this.ResultCount = resultCount;
            this.GroupID = groupID;
            this.SearchKey = searchKey;
        }
        #endregion    //Constructor
    }
}
