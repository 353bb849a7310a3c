/*
 * Enterprise record as received, with every field a string apart from the nested department array.
 */
namespace CymeTia.Model.Entity.Response
{
    public class EnterpriseInfo
    {
        public string address { get; set; }

        public string create_time { get; set; }

        /// <summary>
        /// Null unless the payload fills it, since the property has no initializer; check before
        /// indexing.
        /// </summary>
        public DepartmentInfo[] department { get; set; }

        public string id { get; set; }

        public string industry { get; set; }

        public string location { get; set; }

        public string logo { get; set; }

        public string name { get; set; }

        public string phone { get; set; }

        public string short_name { get; set; }

        /// <summary>
        /// A string, not a number; parse it before any counting or arithmetic.
        /// </summary>
        public string staff_number { get; set; }

        public string tel_phone { get; set; }
    }
}
