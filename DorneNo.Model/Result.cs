namespace DorneNo.Model
{
    /// <summary>
    /// Outcome of a backend call: HasError with the ErrorMessage the pages compare ("NotFound",
    /// "NoConsent", ...), or success.
    /// </summary>
    public class Result
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    public class Result<T> : Result
    {
        public T Content { get; set; }
    }

    public enum ErrorType
    {
        None,
        NotFound,
        ValidationError,
        SomethingWentWrong
    }

    /// <summary>
    /// The error body the backend sends with a failed call.
    /// </summary>
    public class ApiExceptionDto
    {
        public int ErrorCode { get; set; }
        public int HttpStatus { get; set; }
        public string Message { get; set; }
    }
}
