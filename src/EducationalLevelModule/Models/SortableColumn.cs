/*
 * Two ascending sort choices; NameAsc is 0, so it is the default value.
 */
namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public enum SortableColumn
    {
        NameAsc,
        DetailAsc,
    }
}
