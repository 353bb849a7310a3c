/*
 * Builds and reads barcode images with ZXing.Net. The two writer methods set up the same options
 * and differ only in margin and in the logo pasted onto the centre of the second one's output.
 * ReadQrCode decodes an image back to its text. Each writer returns a new Bitmap that the caller
 * owns and should dispose.
 */
using System.Collections.Generic;
using System.Drawing;
using CymeTia.Common;
using ZXing;
using ZXing.Common;

namespace CymeTia.Helper
{
    public class QRCodeHelper
    {
        public static System.Drawing.Bitmap NewQRCodeByZxingNet(string codeContent, int width, int height, BarcodeFormat barcodeFormat)
        {
            // QR-specific options carry the UTF-8 character set used to encode the content, and
            // width and height set the requested pixel size of the output. A zero margin leaves no
            // border around the symbol.
            var vOptions = new ZXing.QrCode.QrCodeEncodingOptions();
            vOptions.CharacterSet = "UTF-8";
            vOptions.Height = height;
            vOptions.Width = width;
            vOptions.Margin = 0;
            var vBarcodeWriter = new BarcodeWriter
            {
                Format = barcodeFormat,
                Options = vOptions
            };
            return vBarcodeWriter.Write(codeContent);
        }

        public static string ReadQrCode(System.Drawing.Image img, BarcodeFormat barcodeFormat)
        {
            // Decoding is limited to the single format given, so a code in any other format yields
            // no result.
            var vReadCOptions = new DecodingOptions()
            {
                PossibleFormats = new List<BarcodeFormat>() { barcodeFormat }
            };
            var vBarcdoeReader = new BarcodeReader()
            {
                Options = vReadCOptions
            };
            // The 'as' cast turns any Image that is not a Bitmap into null before it reaches the
            // decoder. A failed decode gives a null Result, which is returned below as an empty
            // string rather than null.
            Result vResult = vBarcdoeReader.Decode(img as Bitmap);
            if (vResult is null)
            {
                return string.Empty;
            }
            return vResult.Text;
        }

        public static System.Drawing.Bitmap NewQrCodeAndImgByZxingNet(string codeContent, int width, int height, BarcodeFormat barcodeFormat)
        {
            var vOptions = new ZXing.QrCode.QrCodeEncodingOptions();
            vOptions.CharacterSet = "UTF-8";
            vOptions.Height = height;
            vOptions.Width = width;
            // A one-module margin here, unlike the zero margin of the plain writer, keeps a border
            // around the code that carries the logo overlay.
            vOptions.Margin = 1;
            var vBarcodeWriter = new BarcodeWriter
            {
                Format = barcodeFormat,
                Options = vOptions
            };
            Bitmap qrCodeImg = vBarcodeWriter.Write(codeContent);
            Bitmap logoImg = CommonFunction.BitmapImageToBitmap("pack://application:,,,/Images/login/logo.png");
            Graphics graphic = Graphics.FromImage(qrCodeImg);
            Rectangle logoRec = new Rectangle();
            // The logo box is one sixth of each side and centred. For a 300 x 300 code it is 50 x
            // 50 at (150 - 25, 150 - 25) = (125, 125), and the logo is drawn scaled into that box.
            logoRec.Width = qrCodeImg.Width / 6;
            logoRec.Height = qrCodeImg.Height / 6;
            logoRec.X = qrCodeImg.Width / 2 - logoRec.Width / 2;
            logoRec.Y = qrCodeImg.Height / 2 - logoRec.Height / 2;
            graphic.DrawImage(logoImg, logoRec);
            // Only the Graphics and the logo are released; the code bitmap itself is returned to
            // the caller.
            graphic.Dispose();
            logoImg.Dispose();
            return qrCodeImg;
        }
    }
}
