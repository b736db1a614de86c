// Stand-in for the Sign in with Apple plugin's enums, interfaces, error type, payload deserializer and error extensions.
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth.Enums
{
    public enum CredentialState
    {
        Revoked,
        Authorized,
        NotFound
    }

    public enum AuthorizationErrorCode
    {
        Unknown,
        NotHandled
    }

    public enum LoginOptions
    {
        None = 0
    }
}

namespace AppleAuth.Interfaces
{
    public interface ICredential
    {
        string User { get; }
    }

    public interface IAppleIDCredential : ICredential
    {
    }

    public interface IPasswordCredential : ICredential
    {
    }

    public interface IAppleError
    {
        int Code { get; }
        string LocalizedDescription { get; }
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer
    {
    }

    public class AppleError : IAppleError
    {
        public AppleError(int code, string localizedDescription)
        {
            Code = code;
            LocalizedDescription = localizedDescription;
        }

        public int Code { get; private set; }
        public string LocalizedDescription { get; private set; }

        public override string ToString()
        {
            return "AppleError " + Code + ": " + LocalizedDescription;
        }
    }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error)
        {
            return (AuthorizationErrorCode)error.Code;
        }
    }
}
