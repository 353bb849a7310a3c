/*
 * Same code, message and error as BaseResponse, declared separately rather than inherited, plus
 * one ImageInfo.
 */
namespace CymeTia.Model.Entity.Response
{
    public class ImageInfoResponse
    {
        public string code { get; set; }

        public string message { get; set; }

        public string error { get; set; }

        public ImageInfo data { get; set; }
    }
}
