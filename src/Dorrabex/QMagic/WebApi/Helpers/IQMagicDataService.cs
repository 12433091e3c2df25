/*
 * Declares the data operations behind the Web API: printing, calling, parking, transferring and
 * ending queue tickets, plus lookups for services, segments, terminals, kiosks, displays,
 * branches, customers and users. The controllers in this document each create a QMagicDataService
 * per request and forward their parameters to the method of the same name. State-changing
 * operations such as parking, transferring, ending or editing report their outcome only as a bool.
 * Lookups return either a single model object or a List of them.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public interface IQMagicDataService
    {
        /// <summary>
        /// ATRID and CustomerID are nullable here, so a ticket can be requested without either.
        /// </summary>
        qmTicket PrintNextTicket(int ServiceID, int SegmentID, int BranchID, int? ATRID, int? CustomerID);
        /// <summary>
        /// CustomerID is required and comes before ATRID, the reverse of PrintNextTicket, so
        /// callers moving between the two must reorder arguments.
        /// </summary>
        qmTicket PrintMobileTicket(int ServiceID, int SegmentID, int BranchID, int CustomerID, int? ATRID);
        qmTicket CallNextTicket(int TerminalID, int LoginUserID);
        string GetServiceName(int ServiceID);
        int GetWaitingQueue(int ServiceID, int SegmentID, int BranchID);
        /// <summary>
        /// Parking, calling from park, transfers and no-show return only a bool, so callers learn
        /// success or failure but no reason.
        /// </summary>
        bool ParkTicket(int _TicketID, int _TerminalID);
        bool CallFromPark(int _TicketID, int _TerminalID);
        bool TransferToTerminal(int _TicketID, int _TerminalID, int _TransferTerminalID);
        /// <summary>
        /// The transfer target is given as a segment ID, not a service ID.
        /// </summary>
        bool TransferToService(int _TicketID, int _TerminalID, int _SegmentID);
        bool TicketNoShow(int _TicketID);
        List<qmTicket> MyParkedTickets(int _TerminalID);
        List<qmService> GetAllServices();
        qmSegment GetSegment(int SegmentID);
        List<qmSegment> GetAllSegments();
        qmTicket GetLastCalledTicketByTerminal(int TerminalID);
        qmScreenDesign GetKioskScreenDesign(string IPAddress);
        qmScreenDesign GetKioskScreenById(int ScreenID);
        bool CloseKioskConnection(string Token);
        /// <summary>
        /// Besides the IP address, this lookup also takes a connection token.
        /// </summary>
        qmKiosk GetKioskByIPAddress(string IPAddress, string ConnectionToken);
        /// <summary>
        /// DetermineDigitalSignageByIP below has the same signature, so callers must pick between
        /// the two by name.
        /// </summary>
        qmDigitalSignage GetDigitalSignageByIP(string IPAddress);
        List<qmSegment> GetSegmentByService(int ServiceID);
        qmTerminal GetTerminal(int TerminalID);
        qmTicket GetTicket(int TicketID);
        List<qmTicket> GetListTicket(int ServiceID, int SegmentID);
        qmTerminalConnection GetOpenConnection(string ConnectionID);
        bool CloseTerminalConnection(string ConnectionID);
        bool OpenTerminalConnection(string ConnectionID, int UserID, int TerminalID);
        string GetTicketBMPAddress(int TicketDesignID);
        List<qmScreenDesign> GetTicketDesigns();
        bool ManualCall(int TicketID, int TerminalID, int LoginUserID);
        List<qmMainDisplay> GetMainDisplaysOfTerminal(int TerminalID);
        qmMDResponsibility GetArrowDirectionOfTerminal(int TerminalID, int MainDisplayID);
        List<qmTicket> GetLastTenTicketFromTerminal(int TerminalID);
        List<qmMainDisplayFlash> GetLastFlashedInfo(int MainDisplayID, int GetCount);
        bool SaveMainDisplayFlash(qmMainDisplayFlash MainDisplayFlash);
        /// <summary>
        /// The mobile-ticketing flag and device token are supplied by the caller on every call.
        /// </summary>
        bool EndTicket(int TicketID, bool MobileTicketingEnabled, string DeviceToken);
        qmCustomer GetCustomer(int CustomerID);
        qmConfig GetConfig();
        qmUser LoginUser(string Username, string Password);
        /// <summary>
        /// MacroID is nullable and the result is a list, so one call can yield several tickets.
        /// </summary>
        List<qmTicket> ServiceMacroNextTicket(int TerminalID, int? MacroID);
        qmTerminal DeterminateTerminalByIP(string IP);
        List<qmTicket> GetParkedTicketList(int TerminalID);
        List<qmSegment> GetServiceTransferList(int TransferRuleGroupID);
        qmSegment DedicateSegment(string Prefix, int TicketNumber);
        qmMacro GetMacro(int MacroID);
        List<qmTicket> GetMyHistoryList(int TerminalID);
        List<qmTerminalConnection> OnlineTerminalList();
        qmUser GetUser(int UserID);
        List<qmTerminal> GetTerminalTransferList(int TransferRuleGroupID);
        bool EditUserInformation(qmUser NewUser);
        bool EditUserPassword(int UserID, string NewPassword);
        bool ResetTickets(int TicketID);
        List<qmBranch> ListBranches();
        List<qmCounterDisplay> TerminalRelatedCounterDisplays(int TerminalID, int InterfaceID);
        List<qmTerminal> GetTerminalsOfBranch(int BranchID);
        List<qmMainDisplay> GetMainDisplaysOfBranch(int BranchID);
        qmDigitalSignage DetermineDigitalSignageByIP(string IPAddress);
        qmTicket PrintAppointmentTicket(int AppointmentID, string UniqueID);
        qmTicket PrintAppointmentTicketByTicketID(int TicketID);
        qmChat SaveConversation(int SenderUserID, int SenderTerminalID, int ReceiverUserID, int ReceiverTerminalID, string Message);
        qmBranch GetBranch(int BranchID);
        qmScreenDesign GetTicketDesign(int DesignID);
        bool SaveMobileConfig(string ServerKey, string SenderID, string Title, string Content);
        qmCustomer GetCustomerByUniqueID(string UniqueID);
        List<qmTicket> GetAppointmentsByCustomerID(int CustomerID);
        /// <summary>
        /// The wait is computed per segment and returned as a TimeSpan rather than a count.
        /// </summary>
        TimeSpan CalculateWaitingTimes(int SegmentID);
    }
}
