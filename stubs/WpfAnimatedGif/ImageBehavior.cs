// Stand-in for the WpfAnimatedGif package, which no registry here serves. It shows the source
// in the image without animating it; a null source clears the image.
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.Source = value;
        }
    }
}
