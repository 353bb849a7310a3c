/*
 * Describes one image tied to a meeting by meeting_id, with its size kept as text.
 */
namespace CymeTia.Model.Entity.Response
{
    public class ImageInfo
    {
        public string image { get; set; }

        public string meeting_id { get; set; }

        public string size { get; set; }
    }
}
