/*
 * Converts a GDI+ Bitmap into a packed device-independent bitmap held in a movable global memory
 * block. The block holds a BITMAPV5HEADER followed directly by 32-bit BGRA pixel rows stored
 * bottom-up. ToDib locks the bitmap's pixels, allocates the block through the kernel32 imports in
 * Native, writes the header, then copies the rows in reverse order. The returned handle is
 * unlocked and left to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace ClipboardImaging
{
    static class DibConverter
    {
        /// <summary>
        /// Returns the global memory handle, not a pointer, and nothing here frees it. LockBits
        /// requests Format32bppArgb, so every pixel is four bytes whatever the source format.
        /// </summary>
        public static IntPtr ToDib(Bitmap bitmap)
        {
            BitmapData bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);

            // Example for a 2x3 bitmap: the header is 124 bytes (last field at offset 120 plus
            // four), the stride is 8, imageSize is 8*3 = 24, and the allocated block is 148 bytes.
            uint structSize = (uint)Marshal.SizeOf<Native.BITMAPV5HEADER>();
            uint imageSize = (uint)(bitmapData.Stride * bitmapData.Height);
            IntPtr dib = Native.GlobalAlloc(Native.GlobalAllocFlags.GHND, structSize + imageSize);
            IntPtr destBase = Native.GlobalLock(dib);

            // GHND zero-fills the block, so reading the header back gives all-zero fields. Only
            // the fields set below differ from zero.
            Native.BITMAPV5HEADER h = Marshal.PtrToStructure<Native.BITMAPV5HEADER>(destBase);
            h.bV5Size = structSize;
            h.bV5Width = bitmapData.Width;
            h.bV5Height = bitmapData.Height;
            h.bV5BitCount = 32;
            h.bV5Planes = 1;
            h.bV5Compression = 3; // BI_BITFIELDS
            h.bV5BlueMask = 0x000000FF;
            h.bV5GreenMask = 0x0000FF00;
            h.bV5RedMask = 0x00FF0000;
            h.bV5AlphaMask = 0xFF000000;
            h.bV5CSType = 0x73524742; // LCS_sRGB
            h.bV5Intent = Native.LCS_GM_IMAGES;
            h.bV5SizeImage = imageSize;

            Marshal.StructureToPtr(h, destBase, false);

            // Pixel data starts right after the header, as a packed DIB lays it out.
            IntPtr destBits = new IntPtr(destBase.ToInt64() + structSize);
            // A positive bV5Height marks a bottom-up DIB, so destination row y takes source row
            // Height-1-y. With Height 3, row 0 receives the bitmap's last row and row 2 its first.
            for (int y = 0; y < bitmapData.Height; y++)
            {
                IntPtr d = new IntPtr(destBits.ToInt64() + y * bitmapData.Stride);
                IntPtr s = new IntPtr(bitmapData.Scan0.ToInt64() + (bitmapData.Height - 1 - y) * bitmapData.Stride);
                for (int x = 0; x < bitmapData.Width; x++)
                {
                    // Whole 32-bit values are copied. Format32bppArgb stores bytes in memory as B,
                    // G, R, A, which matches the masks set above, so no channel swap is needed.
                    Marshal.WriteInt32(d, Marshal.ReadInt32(s));
                    d = IntPtr.Add(d, 4);
                    s = IntPtr.Add(s, 4);
                }
            }

            // The pixel lock is released first, then the global block is unlocked; the handle
            // stays valid after GlobalUnlock, whose result is discarded.
            bitmap.UnlockBits(bitmapData);
            _ = Native.GlobalUnlock(dib);
            return dib;
        }

        private class Native
        {
            public const UInt32 LCS_GM_GRAPHICS = 2;
            public const UInt32 LCS_GM_IMAGES = 4;

            /// <summary>
            /// The explicit offsets reproduce the Win32 BITMAPV5HEADER layout, so Marshal.SizeOf
            /// yields 124 bytes.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct BITMAPV5HEADER
            {
                [FieldOffset(0)] public UInt32 bV5Size;
                [FieldOffset(4)] public Int32 bV5Width;
                [FieldOffset(8)] public Int32 bV5Height;
                [FieldOffset(12)] public UInt16 bV5Planes;
                [FieldOffset(14)] public UInt16 bV5BitCount;
                [FieldOffset(16)] public UInt32 bV5Compression;
                [FieldOffset(20)] public UInt32 bV5SizeImage;
                [FieldOffset(24)] public Int32 bV5XPelsPerMeter;
                [FieldOffset(28)] public Int32 bV5YPelsPerMeter;
                [FieldOffset(32)] public UInt32 bV5ClrUsed;
                [FieldOffset(36)] public UInt32 bV5ClrImportant;
                [FieldOffset(40)] public UInt32 bV5RedMask;
                [FieldOffset(44)] public UInt32 bV5GreenMask;
                [FieldOffset(48)] public UInt32 bV5BlueMask;
                [FieldOffset(52)] public UInt32 bV5AlphaMask;
                [FieldOffset(56)] public UInt32 bV5CSType;
                /// <summary>
                /// CIEXYZTRIPLE is nine 32-bit values (36 bytes) filling offsets 60 through 95,
                /// which is why the gamma fields start at 96.
                /// </summary>
                [FieldOffset(60)] public CIEXYZTRIPLE bV5Endpoints;
                [FieldOffset(96)] public UInt32 bV5GammaRed;
                [FieldOffset(100)] public UInt32 bV5GammaGreen;
                [FieldOffset(104)] public UInt32 bV5GammaBlue;
                [FieldOffset(108)] public UInt32 bV5Intent;
                [FieldOffset(112)] public UInt32 bV5ProfileData;
                [FieldOffset(116)] public UInt32 bV5ProfileSize;
                [FieldOffset(120)] public UInt32 bV5Reserved;
            }

            public struct BITFIELDS
            {
                public UInt32 BlueMask;
                public UInt32 GreenMask;
                public UInt32 RedMask;
            }

            public struct CIEXYZ
            {
                public UInt32 ciexyzX;
                public UInt32 ciexyzY;
                public UInt32 ciexyzZ;
            }

            public struct CIEXYZTRIPLE
            {
                public CIEXYZ ciexyzRed;
                public CIEXYZ ciexyzGreen;
                public CIEXYZ ciexyzBlue;
            }

            [Flags]
            public enum GlobalAllocFlags : UInt32
            {
                GMEM_FIXED = 0x0000,
                GMEM_MOVEABLE = 0x0002,
                GMEM_ZEROINIT = 0x0040,
                /// <summary>
                /// GHND is 0x0042, a movable block whose contents start zeroed; ToDib relies on
                /// this for every header field it leaves unset.
                /// </summary>
                GHND = GMEM_MOVEABLE | GMEM_ZEROINIT,
            }

            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalAlloc(GlobalAllocFlags flags, nuint bytes);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalLock(IntPtr hglobal);

            [DllImport("kernel32.dll")]
            public static extern bool GlobalUnlock(IntPtr hglobal);
        }
    }
}
