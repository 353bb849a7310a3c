/*
 * Holds the old password and the new one entered twice; nothing here compares them.
 */
namespace CymeTia.Model.Entity.Request
{
    public class ModifyPasswordRequest
    {
        public string old_pwd { get; set; }

        public string new_pwd { get; set; }

        public string new_pwd1 { get; set; }
    }
}
