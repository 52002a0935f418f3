/*
 * Fetches a DD image's bytes with two calls, the first asking for the size and the second copying
 * the data. It also resolves the item an image links to, wrapped through Create so that the linked
 * item gets its own drawing class.
 */
using System;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// The bytes of a DD image (a bitmap file's content).
    /// </summary>
    public class SDCImageInfo
    {
        public byte[] ImageData { get; set; }
    }

    /// <summary>
    /// A DD image with the item it links to, if any.
    /// </summary>
    public class SDCDrawImage : SDCDrawBase
    {
        [DllImport(SDCMacro.DDImport)]
        private static extern int SDCImageGetData(IntPtr item, byte[] buffer, int size);

        [DllImport(SDCMacro.DDImport)]
        private static extern IntPtr SDCItemGetLink(IntPtr item);

        public SDCDrawImage(IntPtr item) : base(item)
        {
        }

        public SDCImageInfo ImageInfo { get; protected set; }

        public RETURNCODE RetrieveImage()
        {
            // The first call, with a null buffer and size 0, returns the byte count. A zero item
            // or a negative count fails before any buffer is allocated.
            int size = item == IntPtr.Zero ? -1 : SDCImageGetData(item, null, 0);
            if (size < 0)
            {
                return RETURNCODE.FAILURE;
            }
            byte[] data = new byte[size];
            // The second call fills a buffer of exactly that size; its return value is not used.
            SDCImageGetData(item, data, size);
            ImageInfo = new SDCImageInfo() { ImageData = data };
            return RETURNCODE.SUCCESS;
        }

        public SDCDrawBase GetImageLinkItem()
        {
            IntPtr link = item == IntPtr.Zero ? IntPtr.Zero : SDCItemGetLink(item);
            // With no item or no link the result is null rather than an empty drawing object.
            return link == IntPtr.Zero ? null : Create(link);
        }

        public bool IsImageLinkToString()
        {
            // Builds a new drawing object on each call, and only its style is checked.
            SDCDrawBase link = GetImageLinkItem();
            return link != null && link.DisplayType == menuItemDrawingStyles.mds_constString;
        }
    }
}
