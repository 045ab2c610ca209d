// Stands in for the vendor EncryptUtil library (not to be had). Its permission check is a licence
// check: this stand-in grants none, so Permission() always answers Unable and EnCode/DeCode, which
// stand behind it, refuse.
namespace EncryptUtil
{
    public enum PermissionStatusCode
    {
        Unable,
        Error
    }

    public enum EncryptStatusCode
    {
        Success,
        NoPermission
    }

    public class PermissionStatus
    {
        public PermissionStatusCode Code { get; set; }
        public string Message { get; set; }
    }

    public class EncryptStatus
    {
        public EncryptStatusCode Code { get; set; }
        public string Message { get; set; }
    }

    public static class Encrypt
    {
        public static PermissionStatus Permission()
        {
            return new PermissionStatus { Code = PermissionStatusCode.Unable, Message = "no licence for this machine" };
        }

        public static EncryptStatus EnCode(byte[] input, out byte[] output)
        {
            output = null;
            return Refused();
        }

        public static EncryptStatus DeCode(byte[] input, out byte[] output)
        {
            output = null;
            return Refused();
        }

        private static EncryptStatus Refused()
        {
            PermissionStatus permission = Permission();
            return new EncryptStatus { Code = EncryptStatusCode.NoPermission, Message = permission.Message };
        }
    }
}
