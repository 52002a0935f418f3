using System;
using System.Collections.Generic;

namespace SDCModule
{
	/// <summary>
	/// Shared constants for the module: error and support bit flags, logging flags, window and
	/// drawing styles, layout sizes, menu ids and window messages.
	/// </summary>
	public class SDCMacro
	{
		#region dll
		/// <summary>
		/// Kept const so it can appear in attribute arguments such as DllImport.
		/// </summary>
		public const string DDImport = "SDCDll.dll";
		#endregion

		#region settings
		/// <summary>
		/// The code sits between pipe characters.
		/// </summary>
		public const string DEFAULT_LANGUAGE_CODE = "|en|";
		public const string DEFAULT_LIBRARY_PATH = "\\Storage_Card\\hcf\\ddl\\library";
		#endregion

		#region sdc error code

		/// <summary>
		/// Error codes are single bits from 1 up to 131072 (bit 17), so one uint can carry several.
		/// A log and a file registration failure together read 2 | 32 = 34. Success is 0.
		/// </summary>
		public const uint SDCMODULE_EXSITING_ERROR = 1;

		public const uint SDCMODULE_REGISTER_LOG_SUPPORT_ERROR = 2;
		public const uint SDCMODULE_REGISTER_THREAD_SUPPORT_ERROR = 4;
		public const uint SDCMODULE_REGISTER_COMMUNICATION_SUPPORT_ERROR = 8;
		public const uint SDCMODULE_REGISTER_METHOD_SUPPORT_ERROR = 16;
		public const uint SDCMODULE_REGISTER_FILE_SUPPORT_ERROR = 32;
		
		public const uint SDCMODULE_LANGUAGECODE_ERROR = 64;
		public const uint SDCDLL_GENERATE_CMDDISPATCHER_ERROR = 128;
		public const uint SDCDLL_GENERATE_COMMUNICATION_SUPPORT_ERROR = 256;
		public const uint SDCDLL_GENERATE_METHOD_SUPPORT_ERROR = 512;
		public const uint SDCDLL_GENERATE_FILE_SUPPORT_ERROR = 1024;
		public const uint SDCDLL_GENERATE_DEVICE_ERROR = 2048;

		public const uint START_SDCDLL_ERROR = 4096;
		
		public const uint SDCMODULE_NOT_GET_THREADEVENT = 8192;
		public const uint SDCMODULE_THREADEVENT_INVALID = 16384;

		public const uint SDCMODULE_REGISTER_SDCMODULE_SUPPORT_ERROR = 32768;

		/// <summary>
		/// The DDFILE errors take bits 16 and 17, the highest of the low error bits.
		/// </summary>
		public const uint DDFILE_NO_STANDARD_FILE = 65536;
		public const uint DDFILE_NO_USABLE_FILE = 131072;

		/// <summary>
		/// These two sit in the top bits, well apart from the low error bits. USER_CANCEL is
		/// 0x80000000, which does not fit in an int, so these codes stay uint.
		/// </summary>
		public const uint UNKNOWN_ERROR = 1073741824;
		public const uint USER_CANCEL = 2147483648;

		public const uint START_SDCDLL_SUCCESS = 0;
		public const uint START_SDCMODULE_SUCCESS  = 0;
		/// <summary>
		/// Shares the value 1 with SDCMODULE_EXSITING_ERROR; only the call that returned it tells
		/// them apart.
		/// </summary>
		public const uint DDFILE_NO_SPECIFIC_USE_DEFAULT = 1;

		/// <summary>
		/// Module support flags are a separate bit set from the error codes. Log plus file support
		/// is 0x01 | 0x10 = 0x11.
		/// </summary>
		public const uint SDC_LOG_MODULE_SUPPORT				= 0x00000001;
		public const uint SDC_THREAD_MODULE_SUPPORT				= 0x00000002;
		public const uint SDC_COMMUNICATION_MODULE_SUPPORT		= 0x00000004;
		public const uint SDC_METHOD_MODULE_SUPPORT				= 0x00000008;
		public const uint SDC_FILE_MODULE_SUPPORT				= 0x00000010;
		#endregion

		#region SDC Log
		/// <summary>
		/// Log output flags take one bit each, from 0x1 to 0x200. These and the LOGP flags below
		/// reuse the same low values, so they belong in separate words.
		/// </summary>
		public const uint CERR_LOG		= 0x00000001;
		public const uint CLOG_LOG		= 0x00000002;
		public const uint COUT_LOG		= 0x00000004;
		public const uint UI_LOG		= 0x00000008;
		public const uint STAT_LOG		= 0x00000010;
		public const uint USRACK_LOG	= 0x00000020;
		public const uint TRACE_LOG		= 0x00000040;
		public const uint TOKERR		= 0x00000080;
		public const uint CONST_LOG_INFO = 0x00000100;
		public const uint CONST_LOG_ERROR = 0x00000200;

		/// <summary>
		/// Log category bits. 0x800 is not assigned, and LOGP_NOT_TOK takes the top bit 0x80000000.
		/// </summary>
		public const uint LOGP_DEPENDENCY  = 0x00000001;
		public const uint LOGP_RAW_DUMP	   = 0x00000002;
		public const uint LOGP_START_STOP  = 0x00000004;
		public const uint LOGP_COMM_PKTS   = 0x00000008;
		public const uint LOGP_MISC_CMTS   = 0x00000010;
		public const uint LOGP_DD_INFO     = 0x00000020;
		public const uint LOGP_NOTIFY      = 0x00000040;
		public const uint LOGP_TRANSFER    = 0x00000080;
		public const uint LOGP_WEIGHT      = 0x00000100;
		public const uint LOGP_MUTEX       = 0x00000200;
		public const uint LOGP_LAYOUT      = 0x00000400;
		public const uint LOGP_NOT_TOK     = 0x80000000;
		public const uint LOGP_SDCDLL      = 0x00001000;
		public const uint LOGP_SDCDLL_COMM = 0x00002000;
		public const uint LOGP_SDCDLL_METHOD = 0x00004000;
		public const uint LOGP_SDCDLL_THREAD = 0x00008000;
		#endregion

		#region UI Elements
		#region error code
		/// <summary>
		/// *************** Attribute Searching Errors *****************
		/// </summary>
		public const int DB_ERROR_BASE			    = 5000;
		/// <summary>
		/// item does not have the desired attribute type
		/// </summary>
		public const int DB_ATTRIBUTE_NOT_FOUND		= DB_ERROR_BASE + 1;		
		/// <summary>
		/// In the DB, the promary key of the element was not found
		/// </summary>
		public const int DB_ELEMENT_NOT_FOUND		= DB_ERROR_BASE + 2;		
		/// <summary>
		/// You called "merge list element" but an empty list was supplied
		/// </summary>
		public const int DB_NO_LIST_ELEMENT			= DB_ERROR_BASE + 3;
		/// <summary>
		/// ************* Application Logic Errors *****************
		/// </summary>
		public const int	APP_ERROR_BASE			    = 7000;
		/// <summary>
		/// Device does not support this from outside DD
		/// </summary>
		public const int	APP_DEVICE_NOT_FOUND		= APP_ERROR_BASE + 2;		
		/// <summary>
		/// Device responded with a command error
		/// </summary>
		public const int	APP_COMMAND_ERROR			= APP_ERROR_BASE + 3;		
		/// <summary>
		/// Communication Error
		/// </summary>
		public const int	APP_CMD_COMM_ERR			= APP_ERROR_BASE + 4;		
		/// <summary>
		/// Device returned a 'fail' or '2 fail' response code
		/// </summary>
		public const int	APP_CMD_RESPCODE_ERR		= APP_ERROR_BASE + 5;		
		/// <summary>
		/// DD thinks it needs to be re-initialized
		/// </summary>
		public const int	APP_NEEDS_REINIT			= APP_ERROR_BASE + 6;		
		/// <summary>
		/// Must resolve to a normal DD type
		/// </summary>
		public const int	APP_NO_ATTR_TYPE			= APP_ERROR_BASE + 7;		
		/// <summary>
		/// Something will not fit into reserved space
		/// </summary>
		public const int	APP_MEMORY_ERROR			= APP_ERROR_BASE + 8;		
		/// <summary>
		/// DD contains queries not answered by DB. user probably aborted load.
		/// </summary>
		public const int	APP_DB_UNAVAILABLE			= APP_ERROR_BASE + 9;		
		/// <summary>
		/// DD Not Loaded
		/// </summary>
		public const int	APP_DD_NOT_FOUND				= APP_ERROR_BASE + 10;		
		/// <summary>
		/// Condidition that occurs if software has errors, but end user is not allowed to correct it
		/// </summary>
		public const int	APP_PROGRAMMER_ERROR			= APP_ERROR_BASE + 11;		
		/// <summary>
		/// Operator failure
		/// </summary>
		public const int	APP_DB_KEY_FAILURE			= APP_ERROR_BASE + 12;		
		/// <summary>
		/// mathematical operation error
		/// </summary>
		public const int	APP_EXPRESSION_ERR			= APP_ERROR_BASE + 13;		
		/// <summary>
		/// Binary operation incompatible types
		/// </summary>
		public const int	APP_EXPR_TYPE_ERR			= APP_ERROR_BASE + 14;		
		/// <summary>
		/// division by zero
		/// </summary>
		public const int	APP_EXPR_DIV_BY_ZERO			= APP_ERROR_BASE + 15;		
		/// <summary>
		/// Data has unknown type_size in it
		/// </summary>
		public const int	APP_TYPE_UNKNOWN				= APP_ERROR_BASE + 16;		
		/// <summary>
		/// Unable to construct SDC object (cast factory problem)
		/// </summary>
		public const int	APP_CONSTRUCT_ERR			= APP_ERROR_BASE + 17;		
		/// <summary>
		/// DD APP processing error
		/// </summary>
		public const int	APP_DD_ERROR					= APP_ERROR_BASE + 18;		
		/// <summary>
		/// Described Error is "nice to know" but DOES NOT look like a SERIOUS ERROR
		/// </summary>
		public const int	APP_PARAMETER_ERR			= APP_ERROR_BASE + 19;		
		/// <summary>
		/// A user's action is against policy.
		/// </summary>
		public const int	APP_AGAINST_POLICY			= APP_ERROR_BASE + 20;		
		
		/// <summary>
		/// The WaitFor--() function timed out.
		/// </summary>
		public const int	APP_WAIT_TIMEOUT				= APP_ERROR_BASE + 21;		
		/// <summary>
		/// Cannot wait for a mutex because owner was aborted.
		/// </summary>
		public const int	APP_WAIT_ABANDONED			= APP_ERROR_BASE + 22;		
		/// <summary>
		/// The WaitFor--() function was not implemented or functional.
		/// </summary>
		public const int	APP_WAIT_ERROR				= APP_ERROR_BASE + 23;		
		/// <summary>
		/// Reference resolution incomplete.
		/// </summary>
		public const int	APP_RESOLUTION_ERROR			= APP_ERROR_BASE + 24;		
		/// <summary>
		/// Validity rule setting attribute is found to be missing or invalid.
		/// </summary>
		public const int	APP_CMD_VALIDITY_RULE_ERR	= APP_ERROR_BASE + 25;		
		/// <summary>
		/// Value too large or too small to fit
		/// </summary>
		public const int	APP_OUT_OF_RANGE_ERR			= APP_ERROR_BASE + 26;		
		/// <summary>
		/// User presses cancel or abort
		/// </summary>
		public const int	APP_USER_CANCELED			= APP_ERROR_BASE + 27;		
		
		/// <summary>
		/// User presses ok
		/// </summary>
		public const int	APP_USER_OKED				= APP_ERROR_BASE + 28;		
		/// <summary>
		/// A required attribute was not supplied during construction.
		/// </summary>
		public const int	APP_ATTR_NOT_SUPPLIED		= APP_ERROR_BASE + 29;		
		/// <summary>
		/// Type of the bit enum operand not found, resulting in fall-through
		/// on the evaluation of the bit enum expression.
		/// </summary>
		public const int	APP_EXPR_BIN_WO_VALID		= APP_ERROR_BASE + 30;		
		/// <summary>
		/// Loaded attribute does not match what the DD specifies
		/// </summary>
		public const int	APP_TYPE_MISMATCH			= APP_ERROR_BASE + 31;		
		/// <summary>
		/// String turned out to have non-ASCII characters in it
		/// </summary>
		public const int	APP_STRING_NOT_ASCII			= APP_ERROR_BASE + 32;		
		/// <summary>
		/// Parsing of user input failed, or validation failed.
		/// </summary>
		public const int	APP_PARSE_FAILURE			= APP_ERROR_BASE + 33;		
		/// <summary>
		/// List was empty, probably due to use of an unsupported filter. This is for
		/// "list elements count" and should not be reported as an error for a "list"
		/// or "array".
		/// </summary>
		public const int	APP_LIST_IS_EMPTY			= APP_ERROR_BASE + 34;		
		/// <summary>
		/// Tried to get text that needs a dictionary, and there is no support for
		/// text dictionary
		/// </summary>
		public const int	APP_DICTIONARY_MISSING		= APP_ERROR_BASE + 35;		
		/// <summary>
		/// Reference expression evaluates to -1 or -2, ambiguity or unkown, instead
		/// of an index number.
		/// </summary>
		public const int	APP_INDEX_SPECIAL_VALUE		= APP_ERROR_BASE + 36;		
		/// <summary>
		/// Reference expression evaluates to a value lgreater than the corresponding
		/// array or list.
		/// </summary>
		public const int	APP_INDEX_MISMATCH			= APP_ERROR_BASE + 37;		
		/// <summary>
		/// ************* API Error return values *****************
		/// </summary>
		public const int	API_ERROR_BASE				= 6000;		
		/// <summary>
		/// Sdc_Val::put() called when variable is not modifiable
		/// </summary>
		public const int	API_FAIL_READ_ONLY			= API_ERROR_BASE + 5;		
		/// <summary>
		/// 6000 + 6 = 6006.
		/// </summary>
		public const int	API_FUNCTION_NOT_SUPPORTED	= API_ERROR_BASE + 6;		
		/// <summary>
		/// *************** MEE ERRORs ************************** math error codes
		/// </summary>
		public const int	MEE_ERROR_BASE				= 8000;		
		/// <summary>
		/// *************** VARIABLE ERRORs **************************
		/// Manual 3 § 5.4 And  map section 4.7.3.5.3
		/// </summary>
		public const int	DATA_QUALITY_NOT_GOOD		= 10000;		
		/// <summary>
		/// Indicates that the value could not be determined
		/// </summary>
		public const int	DATA_QUALITY_NOT_INITIALIZED	= DATA_QUALITY_NOT_GOOD + 1;		
		/// <summary>
		/// An example would be that the selected local input option is not configured
		/// </summary>
		public const int	DATA_QUALITY_NOT_VALID		= DATA_QUALITY_NOT_GOOD + 2;		
		/// <summary>
		/// Attempted to write a read-only variable.
		/// </summary>
		public const int	DATA_QUALITY_NOT_WRITABLE	= DATA_QUALITY_NOT_GOOD + 3;
		/// <summary>
		/// ************** COND_RETURN_VALUEs ************ 
		/// </summary>
		public const int	COND_RETURN_VALUE_BASE				= 11000;		
		
		/// <summary>
		/// if expression resolved to something other than boolean, 1 or 0.
		/// </summary>
		public const int	COND_RESOLVED_TO_INVALID				= COND_RETURN_VALUE_BASE + 1;		
		/// <summary>
		/// can't have no if attr and pass it if
		/// </summary>
		public const int	COND_IF_WITH_NULL						= COND_RETURN_VALUE_BASE + 2;		
		/// <summary>
		/// a destination in at least one select item was neither valid nor expression.
		/// </summary>
		public const int	COND_SLCT_WITH_BAD_DEST					= COND_RETURN_VALUE_BASE + 3;		
		
		/// <summary>
		/// item is not a valid primary axiom.
		/// </summary>
		public const int	COND_BAD_PRI_AXIOM_TYPE					= COND_RETURN_VALUE_BASE + 4;		
		
		/// <summary>
		/// Arguments to condition are missing requirement data.
		/// </summary>
		public const int	COND_DIRECT_W_NULL_PAYLOAD				= COND_RETURN_VALUE_BASE + 5;		
		/// <summary>
		/// Isa() or isCondtition() call error.
		/// </summary>
		public const int	COND_ISCOND_ERROR						= COND_RETURN_VALUE_BASE + 6;		
		/// <summary>
		/// ************ File  RETURN_VALUEs ************** 
		/// </summary>
		public const int	FILE_RETURN_VALUE_BASE				= 12000;		
		/// <summary>
		/// ************ Layout RETURN_VALUEs ************** 
		/// </summary>
		public const int	LAYOUT_RETURN_VALUE_BASE				= 13000;
		#endregion

		/// <summary>
		/// Handling flags are powers of two and combine with OR: read and write together make 3.
		/// </summary>
		public const int READ_HANDLING = 1;
		public const int WRITE_HANDLING = 2;
		public const int CONFIG_HANDLING = 4;
		public const int NONE_HANDLING = 8;
		#region Control Size
		/// <summary>
		/// Both tables hold nine entries. Index 0 repeats the defaults DFLTWID (5) and DFLTHGT
		/// (16), and so does the last entry. Readonly fixes only the array reference, so any caller
		/// can still change the elements.
		/// </summary>
		public static readonly int[] HorizontalSizes = new int[] { 5, 1, 1, 2, 3, 4, 5, 5, 5 };
		public static readonly int[] VerticalSizes = new int[] { 16, 3, 5, 7, 8, 9, 11, 13, 16 };
		public const int TOTAL_PROP_PAGES = 25;
		public const uint WS_EX_DLGMODALFRAME = 1;

		/// <summary>
		/// CBS_DROPDOWNLIST is the value 3, not a single bit. Test it with (style &amp; 3) == 3,
		/// because a plain &amp; also matches the styles 1 and 2.
		/// </summary>
		public const ushort CBS_DROPDOWNLIST = 3;
		public const ushort ES_MULTILINE = 4;
		public const ushort ES_PASSWORD = 32;
		public const ushort DS_SETFONT = 64;
		public const ushort ES_AUTOHSCROLL = 128;
		public const ushort ES_READONLY = 2048;

		public const uint WS_SYSMENU = 0x00080000;
		public const uint WS_VSCROLL = 0x00200000;
		public const uint WS_CAPTION = 0x00C00000;
		public const uint WS_DISABLED = 0x08000000;
		public const uint WS_VISIBLE = 0x10000000; 
		public const uint WS_CHILD = 0x40000000;
		/// <summary>
		/// Differs from DISPLAY_RICHEDIT_STYLE only by 0x00020000. Both include WS_CHILD,
		/// WS_VISIBLE, WS_VSCROLL and ES_MULTILINE.
		/// </summary>
		public const uint DISPLAY_RICHEDIT_STYLE_OVERFLOW = 0x502F0004;
		public const uint DISPLAY_RICHEDIT_STYLE = 0x502D0004;
		/// <summary>
		/// 0x50010080 is WS_CHILD | WS_VISIBLE | 0x00010000 | ES_AUTOHSCROLL.
		/// </summary>
		public const uint DISPLAY_EDITBOX_STYLE = 0x50010080;
		
		/// <summary>
		/// Grid item mask bits, one bit per field.
		/// </summary>
		public const uint GVIF_TEXT  = 0x1;
		public const uint GVIF_IMAGE = 0x2;
		public const uint GVIF_PARAM = 0x4;
		public const uint GVIF_STATE = 0x8;
		public const uint GVIF_BKCLR = 0x10;
		public const uint GVIF_FGCLR = 0x20;
		public const uint GVIF_FORMAT = 0x40;
		public const uint GVIF_FONT = 0x80;
		public const uint GVIF_MARGIN = 0x100;
		public const uint GVIF_TYPE = 0x200;
		public const uint GVIF_PASSWD = 0x400;
		/// <summary>
		/// 0x5FF covers every GVIF flag from 0x1 to 0x100 plus GVIF_PASSWD (0x400), but not
		/// GVIF_TYPE (0x200).
		/// </summary>
		public const uint GVIF_ALL = 0x5FF;

		/// <summary>
		/// Grid cell state bits, one bit per state, all fitting a ushort.
		/// </summary>
		public const ushort GVIS_FOCUSED = 0x0001;
		public const ushort GVIS_SELECTED = 0x0002;
		public const ushort GVIS_DROPHILITED = 0x0004;
		public const ushort GVIS_READONLY = 0x0008;
		public const ushort GVIS_FIXED = 0x0010;
		public const ushort GVIS_FIXEDROW = 0x0020;
		public const ushort GVIS_FIXEDCOL = 0x0040;
		public const ushort GVIS_MODIFIED = 0x0080;


		/// <summary>
		/// DT_TOP and DT_LEFT are 0, so "flags &amp; DT_TOP" is never nonzero. Top and left
		/// alignment mean that no vertical or horizontal bit is set.
		/// </summary>
		public const uint DT_TOP = 0x00000000;
		public const uint DT_LEFT = 0x00000000;
		public const uint DT_CENTER = 0x00000001;
		public const uint DT_RIGHT = 0x00000002;
		public const uint DT_VCENTER = 0x00000004;
		public const uint DT_BOTTOM = 0x00000008;
		public const uint DT_WORDBREAK = 0x00000010;
		public const uint DT_SINGLELINE = 0x00000020;
		public const uint DT_EXPANDTABS = 0x00000040;
		public const uint DT_TABSTOP = 0x00000080;
		public const uint DT_NOCLIP = 0x00000100;
		public const uint DT_EXTERNALLEADING = 0x00000200;
		public const uint DT_CALCRECT = 0x00000400;
		public const uint DT_NOPREFIX = 0x00000800;
		public const uint DT_INTERNAL = 0x00001000;
		public const uint DT_END_ELLIPSIS = 0x00008000;
		#endregion
		#endregion
		#region Visual Item Type
		/// <summary>
		/// Item flags take bits 0 to 5 of a ushort. OVERLINE and ISREMOTE are the top two bits of a
		/// uint, so combining them with these needs a uint.
		/// </summary>
		public const ushort READ_ONLY_ITEM = 1;
		public const ushort DISPLAY_VALUE_ITEM = 2;
		public const ushort REVIEW_ITEM = 4;
		public const ushort NO_LABEL_ITEM = 8;
		public const ushort NO_UNIT_ITEM = 16;
		public const ushort INLINE_ITEM = 32;
		public const uint OVERLINE = 0x80000000;
		public const uint ISREMOTE = 0x40000000;
		#endregion

		#region propstyle
		public const int MAX_HELPSTRING_LENGTH = 80;
		public const int HANDHELD_FLOAT_MAXVAL_LEN = 12;
		public const int MAX_DATE_LENGTH = 10;

		public const int COLS_SUPPORTED = 5;
		/// <summary>
		/// The same defaults sit at index 0 of VerticalSizes and HorizontalSizes; change both
		/// places together.
		/// </summary>
		public const int DFLTHGT = 16;
		public const int DFLTWID = 5;
		public const int TAB_HGT_ROWS = 1;
		public const int GRP_HGT_ROWS = 1;

		public const int ROWSTEPSIZE = 14;
		public const int FIRSTROW1 = 10; 
		public const int FIRSTROW2 = 37;
		public const int FIXEDCOL1 = 10; 
		public const int FIXEDCOL2 = 65;
		public const int INPUTCOL = 0;

		public const int GROWLIMIT = 6;
		public const int COLUMSTEPSIZE = 70;
		/// <summary>
		/// COLSIZE equals three column steps: 3 × 70 = 210.
		/// </summary>
		public const int COLSIZE = 210;
		public const int ROWGAP = 6;
		public const int LABELADDSIZE = 16;
		public const int COLUMNGAP = 0;

		public const int DFLTHGT_INDX = 4;
		public const int DFLTWID_INDX = 4;
		public const int INITIAL_ROWHEIGHT = 23;
		public const int ADDITIONAL_ROWHEIGHT = 33;
		public const int COL_WIDTH = 333;

		/// <summary>
		/// Edit notification codes, as in Win32: 0x0100 and 0x0200.
		/// </summary>
		public const ushort EN_SETFOCUS = 0x0100;
		public const ushort EN_KILLFOCUS = 0x0200;
		#endregion

		#region MenuID
		// root menu
		public const int ROOT_MENU						= 1000;

		// view menu
		public const int VIEW_MENU						= 1009;

		// offline configure menu
		public const int OFFLINE_ROOT_MENU				= 1002;

		// offline upload variable menu
		public const int UPLOAD_VARIABLES_MENU			= 1003;
		
		// diag/service menu
		public const int DIAGNOSTIC_ROOT_MENU			= 1018;

		// process veriable root menu
		public const int PROCESS_VARIABLES_ROOT_MENU		= 1019;

		// device menu
		public const int DEVICE_ROOT_MENU			= 1020;

		// Maintenance root menu
		public const int MAINTENANCE_ROOT_MENU			= 1026;

		// Polling address
		public const int POLLING_ADDR_ID				= 162;
		#endregion

		#region Windows Message
        /// <summary>
        /// Private messages sit above WM_USER and run consecutively from +10 to +35, that is 0x040A
        /// to 0x0423. WM_SDC_GENERATEDEVICE, for example, is 0x0400 + 14 = 1038. The ushort WM_USER
        /// widens to uint in each sum.
        /// </summary>
        public const ushort WM_USER = 0x0400;
        public const uint WM_SDC_VAR_CHANGED = WM_USER + 10;
        public const uint WM_SDC_STRUCTURE_CHANGED = WM_USER + 11;
        public const uint WM_SDC_VAR_CHANGEDVALUE = WM_USER + 12;
        public const uint WM_SDC_CLOSEDEVICE = WM_USER + 13;
        public const uint WM_SDC_GENERATEDEVICE = WM_USER + 14;
        public const uint WM_CREATE_EXTENDEDTAB = WM_USER + 15;
        public const uint WM_UPDATE_EXTENDEDTAB = WM_USER + 16;
        public const uint WM_DESTROY_CMD48DIALOG = WM_USER + 17;
        public const uint WM_SDC_GLOW_GREEN = WM_USER + 18;
        public const uint WM_SDC_GLOW_RED = WM_USER + 19;
        public const uint WM_SDC_SIZECHILD = WM_USER + 20;
        public const uint WM_SDC_ONWINDOW = WM_USER + 21;
        public const uint WM_SDC_ONDIALOG = WM_USER + 22;
        public const uint WM_DRAWMETHODUI = WM_USER + 23;
        public const uint WM_GETMETHODUSERINPUT = WM_USER + 24;
        public const uint WM_DLG_ABORT = WM_USER + 25;
        public const uint WM_DLG_OK = WM_USER + 26;
        public const uint WM_DLG_BUT01 = WM_USER + 27;
        public const uint WM_DLG_BUT02 = WM_USER + 28;
        public const uint WM_DLG_BUT03 = WM_USER + 29;
        public const uint WM_LINK_OBJ = WM_USER + 30;
        public const uint WM_ENABLE_WIN = WM_USER + 31;
        public const uint WM_SDC_WAITCLOSEDLG = WM_USER + 32;
        public const uint WM_SET_FOCUS_AGAIN = WM_USER + 33;
        public const uint WM_DO_EXECUTE = WM_USER + 34;
				/// <summary>
				/// This is the highest offset in use; the next free one is WM_USER + 36.
				/// </summary>
				public const uint WM_SDC_ELEMENT_DELETED = WM_USER + 35;
		#endregion
	}
}
