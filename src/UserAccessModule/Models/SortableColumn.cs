/*
 * Four ascending sort choices; EmailAsc is 0 and so is the default.
 */
namespace ClassLibrary.Service.UserAccessModule.Models
{
    public enum SortableColumn
    {
        EmailAsc,
        NameAsc,
        TittleAsc,
        UnitDivisionDepartmentAsc,
    }
}
