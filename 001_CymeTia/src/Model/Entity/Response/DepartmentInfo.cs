/*
 * One department entry, held in EnterpriseInfo.department; create_time stays a string.
 */
namespace CymeTia.Model.Entity.Response
{
    public class DepartmentInfo
    {
        public string id { get; set; }

        public string name { get; set; }

        public string create_time { get; set; }
    }
}
