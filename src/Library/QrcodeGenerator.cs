/*
 * Encodes text as a level-Q QR code, renders it as a PNG at 5 pixels per module, and returns it as
 * a base64 data URI.
 */
using System;
using QRCoder;

namespace DRAVATRO.Library
{
    public class QrcodeGenerator
    {
        public string GenerateQR(string text)
        {
            using (var generator = new QRCodeGenerator())
            {
                var png = new PngByteQRCode(generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q)).GetGraphic(5);
                return "data:image/png;base64," + Convert.ToBase64String(png);
            }
        }
    }
}
