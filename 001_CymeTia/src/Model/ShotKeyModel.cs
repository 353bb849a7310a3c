/*
 * Pairs an integer code with a name; no lookup logic lives here.
 */
namespace CymeTia.Model
{
    public class ShotKeyModel
    {
        public int code { get; set; }

        public string name { get; set; }
    }
}
