using System.Text.RegularExpressions;

/// <summary>
/// Checks the form of an e-mail address.
/// </summary>
public static class TestEmail
{
    public static bool IsEmail(string email)
    {
        return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }
}
