/*
 * Holds registration status, key, message, a success flag and contact names as plain settable
 * values. The constructor starts Success at false and every string at empty, so none is null on a
 * fresh instance.
 */
namespace Models
{
    public class Registration
    {
        public Registration()
        {
            Success = false;
            Message = "";
            Status = "";
            Key = "";
            Email = "";
            FirstName = "";
            LastName = "";
        }

        public string Status { get; set; }

        public string Key { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
