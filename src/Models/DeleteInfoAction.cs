/*
 * The two outcomes of a delete; Deleted is 0, the default.
 */
namespace ClassLibrary.Service.Models
{
    public enum DeleteInfoAction
    {
        Deleted,
        Deactivated
    }
}
