/*
 * Answers a GET with the ticket history list the data service returns for a terminal ID, passing
 * the ID through without checks.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMyHistoryListController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMyHistoryList
        public List<qmTicket> GetMyHistoryList (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetMyHistoryList(TerminalID);
        }
    }
}
