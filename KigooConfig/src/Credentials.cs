namespace Storage
{
    /// <summary>
    /// A Google user name and its password.
    /// </summary>
    public class Credentials
    {
        public string User { get; set; }

        public string Password { get; set; }
    }
}
