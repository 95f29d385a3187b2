// Stand-in for Gma.QrCodeNet's WPF QrCodeImgControl: shows Text as a QR code, the encoding done by
// ZXing.Net.
using System.Windows.Controls;
using System.Windows.Media;
using ZXing;

namespace Gma.QrCodeNet.Encoding.Windows.WPF
{
    public class QrCodeImgControl : Image
    {
        private string text;

        public QrCodeImgControl()
        {
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Source = string.IsNullOrEmpty(value) ? null : new ZXing.Presentation.BarcodeWriter { Format = BarcodeFormat.QR_CODE }.Write(value);
            }
        }
    }
}
