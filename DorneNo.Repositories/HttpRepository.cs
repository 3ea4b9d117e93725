/*
 * Base class that runs an API call and turns its outcome into a Result instead of an exception.
 * Call retries HttpRequestException through a Polly policy, while FetchOnce does not. Both map a
 * Refit ApiException to a fixed error key taken from the status code or from the error code in the
 * response body. When the network keeps failing, the generic methods fall back to HandleError, and
 * the non-generic Call sets its own message.
 */
using DorneNo.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Polly;
using Refit;

namespace DorneNo.Repositories
{
    public abstract class HttpRepository
    {
        /// <summary>
        /// Returns a response without retrying in case of error.
        /// </summary>
        public async Task<Result<T>> FetchOnce<T>(Func<Task<T>> action)
        {
            var result = new Result<T>();
            try
            {
                result.Content = await action();
                return result;
            }
            catch (HttpRequestException)
            {
                // No retry happens here; a single connection failure yields the NotFound error
                // type with "Server not found".
                return HandleError<T>();
            }
            catch (ApiException exception)
            {
                result.HasError = true;
                // Unlike Call, only the status code is mapped here; any error code in the body is
                // ignored.
                result.ErrorMessage = GetErrorMessage(exception.StatusCode);
                return result;
            }
        }

        /// <summary>
        /// Returns the response with retry logic in case of error.
        /// </summary>
        public async Task<Result<T>> Call<T>(Func<Task<T>> action)
        {
            var result = new Result<T>();
            try
            {
                // Polly retries only HttpRequestException: three retries after 2, 4 and 8 seconds
                // (2^attempt). That means up to four runs and 14 seconds of waiting before the
                // exception reaches the catch. ApiException is not retried and goes straight to
                // its catch.
                result.Content = await Policy.Handle<HttpRequestException>()
                                        .WaitAndRetryAsync(3, attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)))
                                        .ExecuteAsync(action);
                return result;
            }
            catch (HttpRequestException)
            {
                // With no response passed, HandleError marks the result as NotFound with "Server
                // not found".
                return HandleError<T>();
            }
            catch (ApiException exception)
            {
                result.HasError = true;
                // This overload reads the body's error code before falling back to the status
                // code.
                result.ErrorMessage = GetErrorMessage(exception);
                return result;
            }
        }

        /// <summary>
        /// Returns the response with retry logic in case of error.
        /// </summary>
        public async Task<Result> Call(Func<Task> action)
        {
            var result = new Result
            {
                ErrorMessage = string.Empty,
                HasError = false
            };
            try
            {
                await Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(3, attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)))
                            .ExecuteAsync(action);
                return result;
            }
            catch (HttpRequestException)
            {
                // ErrorType is left unset here, unlike the generic overload, which uses
                // HandleError.
                result.HasError = true;
                result.ErrorMessage = "Server not found";
                return result;
            }
            catch (ApiException exception)
            {
                result.HasError = true;
                // For 412 the body is parsed as JSON and its top-level message field becomes
                // ErrorMessage; other codes go only through the status-code map.
                if (exception.StatusCode == HttpStatusCode.PreconditionFailed)
                {
                    var deserializedContent = JObject.Parse(exception.Content);
                    result.ErrorMessage = (string)deserializedContent.SelectToken("$.message");
                }
                else
                {
                    result.ErrorMessage = GetErrorMessage(exception.StatusCode);
                }

                return result;
            }
        }

        /// <summary>
        /// Builds an error Result: no response gives a NotFound type with "Server not found", a 404
        /// response uses its reason phrase as a validation error, and anything else is
        /// SomethingWentWrong with the mapped key.
        /// </summary>
        private Result<T> HandleError<T>(HttpResponseMessage response = null)
        {
            Result<T> result = new Result<T>
            {
                HasError = true
            };
            if (response == null)
            {
                result.ErrorType = ErrorType.NotFound;
                result.ErrorMessage = "Server not found";
                return result;
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                result.ErrorMessage = response.ReasonPhrase;
                result.ErrorType = ErrorType.ValidationError;
                return result;
            }

            result.ErrorType = ErrorType.SomethingWentWrong;
            result.ErrorMessage = GetErrorMessage(response.StatusCode);
            return result;
        }

        private string GetErrorMessage(ApiException exception)
        {
            if (!exception.HasContent)
            {
                return GetErrorMessage(exception.StatusCode);
            }

            // Case-sensitive deserialization; a body that is not JSON, such as a gateway's error
            // page, falls back to the status code. An ErrorCode of 0 falls back to HttpStatus.
            ApiExceptionDto exceptionDto;
            try
            {
                exceptionDto = JsonSerializer.Deserialize<ApiExceptionDto>(exception.Content);
            }
            catch (JsonException)
            {
                return GetErrorMessage(exception.StatusCode);
            }
            if (exceptionDto.ErrorCode == 0)
            {
                return GetErrorMessage(exceptionDto.HttpStatus);
            }

            return GetErrorMessage(exceptionDto.ErrorCode);
        }

        private string GetErrorMessage(HttpStatusCode statusCode)
        {
            return GetErrorMessage((int)statusCode);
        }

        /// <summary>
        /// Fixed mapping shared by all paths: 404, 400, 401 and 402 each have their own key, so 500
        /// and 403 both become "AuthorisationError".
        /// </summary>
        private string GetErrorMessage(int statusCode)
        {
            switch (statusCode)
            {
                case 404:
                    return "NotFound";
                case 400:
                    return "NoConsent";
                case 401:
                    return "NoTherapeuticRelation";
                case 402:
                    return "ExclusionFound";
                default:
                    return "AuthorisationError";
            }
        }
    }
}
