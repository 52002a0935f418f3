/*
 * Describes the keys of an on-screen keyboard and wraps a native input-method library. ucKeyType
 * names each key's kind. ucKeyButton is a plain record of one key: its kind, character, enabled
 * flag, a source and a destination rectangle, a cover flag and three state images; it draws
 * nothing itself. IMECore exposes each native export through a static wrapper. Each wrapper that
 * takes a context handle skips the native call and returns a fixed default when that handle is
 * IntPtr.Zero. ImeCreateContext returns IntPtr.Zero when the native call throws, so after a failed
 * create the later context calls do nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    /// <summary>
    /// Alpha has the same value as Key (0), so a comparison against either name matches the same
    /// keys, and a switch cannot list both as separate case labels.
    /// </summary>
    public enum ucKeyType
    {
        Key = 0,
        UpperKey = 1,
        LowerKey = 2,
        Back = 3,
        Shift = 4,
        Symbol =5,
        Space=6,
        Enter=7,
        None=9, //不显示
        // The key panels name the kinds of key thus: a character, a key that switches panels,
        // and a key drawn on the function background (back, space, enter).
        Alpha = Key,
        Function = 10,
        BackgroundFunction = 11
    }
    /// <summary>
    /// All three constructors route through _init. The shorter ones default to enabled, not covered
    /// and no images. Dispose only drops the image references; it never calls Dispose on the images
    /// themselves.
    /// </summary>
    public class ucKeyButton : IDisposable
    {
        /// <summary>
        /// Single initialisation path shared by the constructors. Values are stored as given with
        /// no null or range checks, so a null image or an empty rectangle is accepted.
        /// </summary>
        private void _init(ucKeyType type, bool enable, char keyChar,
            Rectangle sourceRec, Rectangle destinateRec, bool isCover,
            Image normal, Image active, Image disable)
        {
            Type = type;
            Enable = enable;
            KeyChar = keyChar;
            SourceRec = sourceRec;
            DestinateRec = destinateRec;
            IsCover = isCover;
            NormalImage = normal;
            ActiveImage = active;
            DisableImage = disable;
        }
         /// <summary>
         /// Standard dispose pattern: the managed path runs first, then SuppressFinalize stops the
         /// finalizer from calling Dispose(false) later.
         /// </summary>
         public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gives SourceRec and DestinateRec the same value; Enable is true, IsCover is false and
        /// all three images are null.
        /// </summary>
        public ucKeyButton(ucKeyType type, char keyChar, Rectangle sourceRec)
        {
            this._init(type, true, keyChar, sourceRec, sourceRec, false, null, null, null);
        }
        /// <summary>
        /// Same defaults as the constructor above, but with a separate DestinateRec.
        /// </summary>
        public ucKeyButton(ucKeyType type, char keyChar, Rectangle sourceRec, Rectangle destinateRec)
        {
            this._init(type, true, keyChar, sourceRec, destinateRec, false, null, null, null);
        }

        /// <summary>
        /// Set by Dispose(bool), so a repeated call or a later finalizer call does nothing further.
        /// </summary>
        private Boolean disposed = false;
        public ucKeyButton(ucKeyType type, Boolean enable,
            char keyChar, Rectangle sourceRec,
            Rectangle destinateRec, Boolean isCover,
            Image normal, Image active, Image disable)
        {
            this._init(type, enable, keyChar, sourceRec, destinateRec, isCover, normal, active, disable);
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ucKeyButton()
        {
            // Finalizer path: disposing is false, so the image fields are left as they are and
            // only the disposed flag is set.
            Dispose(false);
        }

        /// <summary>
        /// 真正的释放函数
        /// </summary>
        /// <param name="disposing">是否由Dispose方法调用</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (this.disposed)
                return;
            // The three image references are cleared only on the explicit Dispose path. Afterwards
            // NormalImage, ActiveImage and DisableImage read null, although their setters still
            // accept new images.
            if (disposing)
            {
                // 释放图片引用
                if (null != this._normalImage)
                {
                    this._normalImage = null;
                }
                if (null != this._activeImage)
                {
                    this._activeImage = null;
                }
                if (null != this._disableImage)
                {
                    this._disableImage = null;
                }
            }
            this.disposed = true;
        }

        private ucKeyType _type;
        public ucKeyType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private char _keyChar;
        public char KeyChar
        {
            get { return _keyChar; }
            set { _keyChar = value; }
        }

        private Boolean _enable;
        public Boolean Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        private Rectangle _sourceRec;
        public Rectangle SourceRec
        {
            get { return _sourceRec; }
            set { _sourceRec = value; }
        }

        private Rectangle _destinateRec;
        public Rectangle DestinateRec
        {
            get { return _destinateRec; }
            set { _destinateRec = value; }
        }

        private Boolean _isCover;
        public Boolean IsCover
        {
            get { return _isCover; }
            set { _isCover = value; }
        }

        private Image _normalImage;
        public Image NormalImage
        {
            get { return _normalImage; }
            set { _normalImage = value; }
        }

        private Image _activeImage;
        public Image ActiveImage
        {
            get { return _activeImage; }
            set { _activeImage = value; }
        }

        private Image _disableImage;
        public Image DisableImage
        {
            get { return _disableImage; }
            set { _disableImage = value; }
        }
    }

    /// <summary>
    /// Each public method wraps the private extern of the same name. ImeLoadResources and
    /// ImeFreeResources take no handle and call native code with neither a guard nor a try/catch,
    /// so any exception raised while loading the library comes out of those two.
    /// </summary>
    public static class IMECore
    {
        /// <summary>
        /// Relative path used by every import below; all entry points resolve from this one
        /// library.
        /// </summary>
        private const string IMEDll = @"FlashDisk\SOLVIZA\system\IME\ImeCore.dll";

        // 外部算法接口
        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeSetWordLibraryRootDirectory")]
        private static extern void _ImeSetWordLibraryRootDirectory(string rootDirectory);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeCreateContext")]
        private static extern IntPtr _ImeCreateContext();

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeResetContext")]
        private static extern void _ImeResetContext(IntPtr imeContext);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeProcessKeyEx")]
        private static extern void _ImeProcessKeyEx(IntPtr imeContext, Int32 key_flag, Int32 virtual_key, Char ch);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetInputStringLength")]
        private static extern Int32 _ImeGetInputStringLength(IntPtr imeContext);

        /// <summary>
        /// The native string comes back as a raw pointer rather than a managed string, so reading
        /// it is left to the caller. The compose and result string imports have the same shape.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetInputString", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr _ImeGetInputString(IntPtr imeContext);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetCandidateCount")]
        private static extern Int32 _ImeGetCandidateCount(IntPtr imeContext);

        /// <summary>
        /// Writes the candidate at index into the caller's buffer, with length passed as the buffer
        /// size, and returns an Int32 status.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetCandidateString")]
        private static extern Int32 _ImeGetCandidateString(IntPtr imeContext, Int32 index, Char[] buffer, Int32 length);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeSelectCandidate")]
        private static extern Boolean _ImeSelectCandidate(IntPtr imeContext, Int32 index, Int32 candidatePageCount);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetComposeString", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr _ImeGetComposeString(IntPtr imeContext);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeGetResultString", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr _ImeGetResultString(IntPtr imeContext);

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeLoadResources", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern void _ImeLoadResources(Boolean bForceLoad);


        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeFreeResources", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern void _ImeFreeResources();

        [System.Runtime.InteropServices.DllImport(IMEDll, EntryPoint = "ImeSaveResources", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern Int32 _ImeSaveResources(IntPtr imeContext);

        /// <summary>
        /// Any exception, including a failure to load the library, is caught and discarded. The
        /// caller therefore gets no sign that the directory was not set.
        /// </summary>
        public static void ImeSetWordLibraryRootDirectory(string rootDirectory)
        {
            try
            {
                _ImeSetWordLibraryRootDirectory(rootDirectory);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// On any exception this returns IntPtr.Zero, the value that every guarded wrapper below
        /// treats as having no context.
        /// </summary>
        public static IntPtr ImeCreateContext()
        {
            try
            {
                return _ImeCreateContext();
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// A zero handle does nothing. A non-zero handle goes straight to native code with no
        /// try/catch, so exceptions propagate.
        /// </summary>
        public static void ImeResetContext(IntPtr imeContext)
        {
            if (imeContext != IntPtr.Zero)
                _ImeResetContext(imeContext);
        }

        public static void ImeProcessKeyEx(IntPtr imeContext, Int32 key_flag, Int32 virtual_key, Char ch)
        {
            if (imeContext != IntPtr.Zero)
                _ImeProcessKeyEx(imeContext, key_flag, virtual_key, ch);
        }

        /// <summary>
        /// Returns 0 for a zero handle without calling native code.
        /// </summary>
        public static Int32 ImeGetInputStringLength(IntPtr imeContext)
        {
            Int32 length = 0;
            if (imeContext != IntPtr.Zero)
                length = _ImeGetInputStringLength(imeContext);
            return length;
        }

        /// <summary>
        /// IntPtr.Zero is returned for a zero handle, and also if the native call itself yields a
        /// null pointer.
        /// </summary>
        public static IntPtr ImeGetInputString(IntPtr imeContext)
        {
            IntPtr buffer = IntPtr.Zero;
            if (imeContext != IntPtr.Zero)
                buffer = _ImeGetInputString(imeContext);
            return buffer;
        }

        public static Int32 ImeGetCandidateCount(IntPtr imeContext)
        {
            Int32 count = 0;
            if (imeContext != IntPtr.Zero)
                count = _ImeGetCandidateCount(imeContext);
            return count;
        }
        
        /// <summary>
        /// For a zero handle the buffer is left untouched and 0 is returned.
        /// </summary>
        public static Int32 ImeGetCandidateString(IntPtr imeContext, Int32 index, Char[] buffer, Int32 length)
        {
            Int32 hr = 0;
            if (imeContext != IntPtr.Zero)
                hr = _ImeGetCandidateString(imeContext, index, buffer, length);
            return hr;
        }

        /// <summary>
        /// Returns false for a zero handle without calling native code.
        /// </summary>
        public static Boolean ImeSelectCandidate(IntPtr imeContext, Int32 index, Int32 candidatePageCount)
        {
            Boolean bRet = false;
            if (imeContext != IntPtr.Zero)
                bRet = _ImeSelectCandidate(imeContext, index, candidatePageCount);
            return bRet;
        }

        public static IntPtr ImeGetComposeString(IntPtr imeContext)
        {
            IntPtr buffer = IntPtr.Zero;
            if (imeContext != IntPtr.Zero)
                buffer = _ImeGetComposeString(imeContext);
            return buffer;
        }

        public static IntPtr ImeGetResultString(IntPtr imeContext)
        {
            IntPtr buffer = IntPtr.Zero;
            if (imeContext != IntPtr.Zero)
                buffer = _ImeGetResultString(imeContext);
            return buffer;
        }

        /// <summary>
        /// Always requests a non-forced load, passing false for bForceLoad.
        /// </summary>
        public static void ImeLoadResources()
        {
                _ImeLoadResources(false);
        }

        public static void ImeFreeResources()
        {
            _ImeFreeResources();
        }

        /// <summary>
        /// Returns -1 for a zero handle, whereas the other Int32 wrappers default to 0.
        /// </summary>
        public static Int32 ImeSaveResources(IntPtr imeContext)
        {
            Int32 hr = -1;
            if (imeContext != IntPtr.Zero)
                hr = _ImeSaveResources(imeContext);
            return hr;
        }
    }
}
