/*
 * Update-check reply: a boolean has_new_version flag plus version text, product type and soft_url.
 */
namespace CymeTia.Model.Entity.Response
{
    public class NewVersionResponse
    {
        public bool has_new_version { get; set; }

        public string new_version { get; set; }

        public string product_type { get; set; }

        public string soft_url { get; set; }
    }
}
