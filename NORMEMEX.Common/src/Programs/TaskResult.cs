/*
 * Records one task's id, its name, and a success flag that starts false.
 */
using System;

namespace NORMEMEX.Common.Programs
{
    public class TaskResult
    {
        public Guid TaskId { get; set; }
        public string TaskName { get; set; } = string.Empty;
        public Boolean Success { get; set; } = false;
    }
}
