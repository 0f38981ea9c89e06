// A working replacement for the maker's Round.Lib.Http package, which no registry serves.
using System.Net;
using Round.Lib.ComponentModel;
using Round.Lib.ComponentModel.Errors;

namespace Round.Lib.Http
{
    /// <summary>
    /// An API reply: no error, or the error with its field errors.
    /// </summary>
    public class ApiResponse
    {
        public bool HasError => Error is not null;

        public Error? Error { get; init; }

        public Dictionary<string, string[]>? ValidationErrors { get; set; }

        public static explicit operator ApiResponse(Error error) => new() { Error = error };
    }

    public class DataApiResponse<TModel> : ApiResponse
    {
        public TModel? Data { get; init; }
    }

    public class ListApiResponse<TModel> : ApiResponse
    {
        public List<TModel>? Data { get; init; }
    }
}

namespace Round.Lib.Http.Extensions
{
    public static class ApiResponseExtensions
    {
        /// <summary>
        /// The error's code where SystemErrorCodes defines it, 422 for any other error, 200 without one.
        /// </summary>
        public static HttpStatusCode GetStatusCode(this ApiResponse response)
            => response.Error is not { } error ? HttpStatusCode.OK
                : Enum.IsDefined((SystemErrorCodes)error.ErrorCode) ? (HttpStatusCode)error.ErrorCode
                : HttpStatusCode.UnprocessableEntity;

        public static int AsInt(this HttpStatusCode statusCode) => (int)statusCode;

        public static ApiResponse ToApiResponse(this Result result)
            => result.Error is { } error ? (ApiResponse)error : new ApiResponse();
    }
}
