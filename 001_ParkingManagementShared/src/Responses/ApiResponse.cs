namespace ParkingManagement.Shared.Responses;

/// <summary>
/// Untyped API response with helpers for success and failure results.
/// </summary>
public class ApiResponse : ApiResponse<object>
{
    /// <summary>
    /// Success result with no payload and an optional message.
    /// </summary>
    public static ApiResponse Ok(string? message = null)
    {
        return new ApiResponse { Success = true, Message = message };
    }

    /// <summary>
    /// Failure result carrying exactly one error string.
    /// </summary>
    public static ApiResponse Fail(string error)
    {
        return new ApiResponse { Success = false, Errors = new List<string> { error } };
    }
}

/// <summary>
/// API response envelope: Success, an optional Message, the Errors of a failure and the payload in Data.
/// </summary>
public class ApiResponse<T>
{
    public bool Success { get; set; }
    public string? Message { get; set; }
    public T? Data { get; set; }
    public List<string> Errors { get; set; } = new();
}
