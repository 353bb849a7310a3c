/*
 * Four profile fields, all strings, so gender and birthday carry no format rule here.
 */
namespace CymeTia.Model.Entity.Request
{
    public class ResetUserInfoRequest
    {
        public string nickname { get; set; }

        public string gender { get; set; }

        public string birthday { get; set; }

        public string location { get; set; }
    }
}
