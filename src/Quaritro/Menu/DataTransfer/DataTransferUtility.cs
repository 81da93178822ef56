/*
 * Validates a transfer ID and password, returning the first error text or an empty string.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferUtility :MonoBehaviour
    {
        public static string CheckInputAndGetError(string identifier, string password)
        {
            // Checks run in this order: ID characters, ID length, password characters, password
            // length. Each allows only ASCII letters and digits and 8 to 16 characters inclusive,
            // so an empty ID passes the pattern but fails length, and "abc123" (6 characters)
            // returns the ID count error.
            if (Regex.IsMatch(identifier, "^[a-zA-Z0-9]*$") == false)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("transfer_identifier_not_allowed_message");
            }

            if (identifier.Length < 8 || identifier.Length > 16)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("transfer_identifier_count_error_message");
            }

            if (Regex.IsMatch(password, "^[a-zA-Z0-9]*$") == false)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("transfer_password_not_allowed_message");
            }

            if (password.Length < 8 || password.Length > 16)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("transfer_password_count_error_message");
            }

            return string.Empty;
        }
    }
}
