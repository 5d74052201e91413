/*
 * A single sort choice, NameAsc, which is also default(SortableColumn).
 */
namespace ClassLibrary.Service.SchoolModule.Models
{
    public enum SortableColumn
    {
        NameAsc,
    }
}
