/*
 * The library's embedded pictures: BookCover is the blank placeholder shown for a book without a
 * cover of its own.
 */
using System.Drawing;

namespace YouData.Properties
{
    internal class Resources
    {
        internal static Bitmap BookCover
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("YouData.Properties.BookCover.png")); }
        }
    }
}
