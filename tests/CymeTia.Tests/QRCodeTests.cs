/*
 * Encodes a URL as a 235×235 QR code with QRCodeHelper, decodes that bitmap again and expects the
 * same text back.
 */
using CymeTia.Helper;
using Xunit;

namespace CymeTia.Tests
{
    public class QRCodeTests
    {
        [Fact]
        public void ShareQrCodeReadsBackItsText()
        {
            string text = "https://api.meeting.example/wechat/get_meeting?meeting_id=12";
            using (var bmp = QRCodeHelper.NewQRCodeByZxingNet(text, 235, 235, ZXing.BarcodeFormat.QR_CODE))
                Assert.Equal(text, QRCodeHelper.ReadQrCode(bmp, ZXing.BarcodeFormat.QR_CODE));
        }
    }
}
