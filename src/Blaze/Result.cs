namespace Blaze
{
    /// <summary>
    /// A new Result has not yet succeeded: the operation clears its error when it succeeds.
    /// </summary>
    public class Result
    {
        public string Error = "Not done";

        public bool IsSuccess
        {
            get { return Error == null; }
        }

        public void ClearError()
        {
            Error = null;
        }
    }

    public class Result<T> : Result
    {
        public T Value;
    }
}
