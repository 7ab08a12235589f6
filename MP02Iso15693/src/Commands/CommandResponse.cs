namespace MP02Iso15693.Commands
{
    /// <summary>
    /// Command execution result
    /// </summary>
    public class CommandResponse
    {
        /// <summary>
        /// Whether command succeeded
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Error code (if failed)
        /// </summary>
        public ErrorCode? ErrorCode { get; set; }

        /// <summary>
        /// Response data
        /// </summary>
        public byte[]? Data { get; set; }

        /// <summary>
        /// Error message (if failed)
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// Create success response
        /// </summary>
        public static CommandResponse Success(byte[]? data = null)
        {
            // Data stays null when no bytes are given, which callers check before using it.
            return new CommandResponse { IsSuccess = true, Data = data };
        }

        /// <summary>
        /// Create error response
        /// </summary>
        public static CommandResponse Error(ErrorCode errorCode, string message = null)
        {
            return new CommandResponse
            {
                IsSuccess = false,
                ErrorCode = errorCode,
                ErrorMessage = message ?? errorCode.ToString()
            };
        }
    }

}
