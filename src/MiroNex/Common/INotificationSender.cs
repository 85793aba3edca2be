/*
 * Contract for delivering a detected Problem as a notification.
 */
using MiroNex.ProblemsDetector;

namespace MiroNex.Common
{
    public interface INotificationSender
    {
        void SendNotification(Problem notification);
    }
}
