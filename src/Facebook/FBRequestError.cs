namespace Fenrivel.Facebook
{
    /// <summary>
    /// A failed request: what went wrong, where, and its EFBRequestErrorType as a number.
    /// </summary>
    public struct FBRequestError
    {
        private readonly string _message;
        private readonly string _source;
        private readonly int _errorCode;

        public FBRequestError(string message, string source, int errorCode)
        {
            _message = message;
            _source = source;
            _errorCode = errorCode;
        }

        public static int GetHttpErrorCode()
        {
            return (int)EFBRequestErrorType.HttpError;
        }

        public override string ToString()
        {
            return _source + " (" + (EFBRequestErrorType)_errorCode + "): " + _message;
        }
    }
}
