/*
 * Handles a POST that saves a chat message between a sender and a receiver, each given by user and
 * terminal ID, and returns the saved record.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SaveConversationController : BaseApiController
    {
        [HttpPost]
        public qmChat SaveConversation (int SenderUserID, int SenderTerminalID, int ReceiverUserID, int ReceiverTerminalID, string Message)
        {
            var dataService = new QMagicDataService();
            return dataService.SaveConversation(SenderUserID, SenderTerminalID, ReceiverUserID, ReceiverTerminalID, Message);
        }
    }
}
