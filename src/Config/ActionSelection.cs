/*
 * Records which alert actions the user has enabled, with one bindable flag per action, and every
 * flag starts off. Each setter goes through the base class's SetAndRaise, so all changes take the
 * same path. Clone gives a separate copy that can be edited without touching the original.
 */
using System.Xml.Serialization;
using Schmidt.Fundamental;

namespace SimulationNotifier.Config
{
    public class ActionSelection : BindingBase
    {
        private bool kill = false;
        private bool pause = false;
        private bool mail = false;
        private bool call = false;
        private bool sms = false;
        private bool telegram = false;
        private bool discord = false;
        private bool pushsafer = false;

        public bool Kill
        {
            get => kill;
            set => SetAndRaise(ref kill, value);
        }

        public bool Pause
        {
            get => pause;
            set => SetAndRaise(ref pause, value);
        }

        public bool Mail
        {
            get => mail;
            set => SetAndRaise(ref mail, value);
        }

        public bool Call
        {
            get => call;
            set => SetAndRaise(ref call, value);
        }

        public bool Sms
        {
            get => sms;
            set => SetAndRaise(ref sms, value);
        }

        public bool Telegram
        {
            get => telegram;
            set => SetAndRaise(ref telegram, value);
        }
        public bool Discord
        {
            get => discord;
            set => SetAndRaise(ref discord, value);
        }
        public bool Pushsafer
        {
            get => pushsafer;
            set => SetAndRaise(ref pushsafer, value);
        }

        public ActionSelection Clone()
        {
            // MemberwiseClone copies all eight bool fields by value, so changing the clone's flags
            // leaves the source unchanged.
            return (ActionSelection)MemberwiseClone();
        }
    }
}
