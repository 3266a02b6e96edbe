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
