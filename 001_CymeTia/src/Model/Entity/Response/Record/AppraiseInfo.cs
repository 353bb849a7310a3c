/*
 * Class with no members, so JSON mapped into it keeps no values.
 */
namespace CymeTia.Model.Entity.Response.Record
{
    public class AppraiseInfo
    {
    }
}
