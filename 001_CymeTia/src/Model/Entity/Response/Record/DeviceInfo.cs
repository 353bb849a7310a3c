/*
 * Device record nested in RecordInfo.device, linking a device_id to user_id, bind_user and ent_id,
 * all strings.
 */
namespace CymeTia.Model.Entity.Response.Record
{
    public class DeviceInfo
    {
        public string bind_user { get; set; }

        public string device_id { get; set; }

        public string ent_id { get; set; }

        public string id { get; set; }

        public string name { get; set; }

        public string user_id { get; set; }
    }
}
