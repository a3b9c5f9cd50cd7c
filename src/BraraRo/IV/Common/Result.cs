namespace BraraRo.IV.Common
{
    /// <summary>
    /// Outcome of a prepare, load or save step.
    /// </summary>
    public class Result
    {
        public bool success;

        public static Result Success() { return new Result { success = true }; }
        public static Result Fail() { return new Result { success = false }; }
    }
}
