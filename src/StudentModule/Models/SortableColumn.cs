/*
 * Three ascending sort choices: by name, by identification number, or by national identification
 * number.
 */
namespace ClassLibrary.Service.StudentModule.Models
{
    public enum SortableColumn
    {
        NameAsc,
        IdentificationNumberAsc,
        NationalIdentificationNumberAsc,
    }
}
