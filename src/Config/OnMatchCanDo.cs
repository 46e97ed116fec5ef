/*
 * The targets that the remote actions go to on a match: a mail address, a phone number for Call
 * and Sms, and the Telegram, Discord and Pushsafer ids. It is kept in LocalSettings.
 */
using System.Text.RegularExpressions;
using Schmidt.Fundamental;

namespace SimulationNotifier.Config
{
    public class OnMatchCanDo : BindingBase
    {
        private string mail = string.Empty;
        private string number = string.Empty;
        private string telegram = string.Empty;
        private string discord = string.Empty;
        private string pushsafer = string.Empty;

        public string Mail
        {
            get => mail;
            set => SetAndRaise(ref mail, value);
        }

        public string Number
        {
            get => number;
            set => SetAndRaise(ref number, value);
        }

        public string Telegram
        {
            get => telegram;
            set => SetAndRaise(ref telegram, value);
        }

        public string Discord
        {
            get => discord;
            set => SetAndRaise(ref discord, value);
        }

        public string Pushsafer
        {
            get => pushsafer;
            set => SetAndRaise(ref pushsafer, value);
        }

        /// <summary>
        /// International form: "+" and then 8 to 15 digits, the first not 0.
        /// </summary>
        public static bool IsValidPhoneNumber(string phoneNumber)
        {
            return Regex.IsMatch(phoneNumber, @"^\+[1-9][0-9]{7,14}\z");
        }
    }
}
