/*
 * Result of a branch delete: the user message and whether the row was deleted or deactivated.
 */
using System;

namespace ClassLibrary.Service.Models
{
    public class DeleteInfoVM
    {
        public string Message { get; set; }
        public DeleteInfoAction Action { get; set; }
    }
}
