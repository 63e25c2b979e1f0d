// Stand-in for HonorFore's CallbackEventInfo (HonorFore.Splines): what a walk along a spline reports:
// who walked and which event it is.
namespace HonorFore.Splines
{
    public partial class CallbackEventInfo
    {
        public CallbackEventInfo(object sender, string eventName)
        {
            this.sender = sender;
            this.eventName = eventName;
        }

        public object sender { get; private set; }

        public string eventName { get; private set; }
    }
}
