using System.Threading.Tasks;
using System.Collections.Generic;
using dordanix.Models.ResponseModels;
using dordanix.Tools;

namespace dordanix.Services
{
    /// <summary>
    /// Thin wrappers that each send one named service call with key/value parameter pairs through
    /// AjaxService; parameter keys must match what the server expects.
    /// </summary>
    static class RemoteWebService
    {
        /// <summary>
        /// Waits two seconds and returns an empty response, without calling the server.
        /// </summary>
        public static async Task<WebResponseContent> fake()
        {
            await(Task.Delay(2000));
            return new WebResponseContent();
        }

        public static async Task<WebResponseContent> updateLocationName(string new_name, int id, string username)
        {
            return await AjaxService.callService("SaveHouseDetail", new List<string[]>
            {
                new string[] { "Title", new_name },
                new string[] { "HouseID", id.ToString()},
                new string[] { "UserName", username},
            });
        }

        /// 
        /// diretta
        /// 
        public static async Task<WebResponseContent> getDataDiretta(int idUnitaImmobiliare, string periodName)
        {
            // periodName is sent as ButtonPressed to choose which period the server returns.
            return await AjaxService.callService("GetDiretta", new List<string[]>
            {
                new string[] { "idUnitaImmobiliare", idUnitaImmobiliare.ToString() },
                new string[] { "ButtonPressed", periodName }
            });
        }

        /// <summary>
        /// Same call as getDataDiretta but without ButtonPressed.
        /// </summary>
        public static async Task<WebResponseContent> getDataDirettaAll(int idUnitaImmobiliare)
        {
            return await AjaxService.callService("GetDiretta", new List<string[]>
            {
                new string[] { "idUnitaImmobiliare", idUnitaImmobiliare.ToString() }
            });
        }

        /// 
        /// login and registrations
        /// 

        public static async Task<WebResponseContent> passwordRecoveryAsync(string email)
        {
            return await AjaxService.callService("LostPw", new List<string[]>
            {
                new string[] { "Email", email }
            });
        }

        /// <summary>
        /// The email comes from ContextService, so the user must already be known there.
        /// </summary>
        public static async Task<WebResponseContent> passwordResetAsync(string old, string newpass)
        {
            return await AjaxService.callService("ChangePw", new List<string[]>
            {
                new string[] { "Email", ContextService.Useremail },
                new string[] { "OldPw", old },
                new string[] { "NewPw", newpass }
            });
        }

        /// <summary>
        /// Same as registerAsync plus the CodiceRad field, sent to RegisterRad.
        /// </summary>
        public static async Task<WebResponseContent> registerAsync(string userEmail, string name, string surname, string phone, string fiscalcode, string devcode)
        {
            return await AjaxService.callService("Register", new List<string[]>
            {
                new string[] { "Email", userEmail },
                new string[] { "Name", name },
                new string[] { "Surname", surname },
                new string[] { "Number", phone },
                new string[] { "Matricola", devcode },
                new string[] { "CodiceFisc", fiscalcode }
            });
        }

        public static async Task<WebResponseContent> registerRadAsync(string userEmail, string name, string surname, string phone, string fiscalcode, string radcode, string devcode)
        {
            return await AjaxService.callService("RegisterRad", new List<string[]>
            {
                new string[] { "Email", userEmail },
                new string[] { "Name", name },
                new string[] { "Surname", surname },
                new string[] { "Number", phone },
                new string[] { "Matricola", devcode },
                new string[] { "CodiceRad", radcode },
                new string[] { "CodiceFisc", fiscalcode }
            });
        }

        /// <summary>
        /// Sends the credentials held in ContextService, so they must be set before calling.
        /// </summary>
        public static async Task<WebResponseContent> loginAsync()
        {
            return await AjaxService.callService("Logon", new List<string[]>
            {
                new string[] { "LoginName", ContextService.Useremail },
                new string[] { "Password", ContextService.Password }
            });
        }

        /// 
        /// MAIN pages
        /// 

        public static async Task<WebResponseContent> getAllUserData()
        {
            return await AjaxService.callService("GetData", new List<string[]>
            {
                new string[] { "SessionToken", ContextService.SessionToken }
            });
        }

        public static async Task<WebResponseContent> getMessages()
        {
            return await AjaxService.callService("GetMessages", new List<string[]>
            {
                new string[] { "SessionToken", ContextService.SessionToken },
                new string[] { "GetMessageUnread", "false" }
            });
        }

        /// <summary>
        /// Same service as getMessages; the GetMessageUnread flag "true" limits the result to
        /// unread messages.
        /// </summary>
        public static async Task<WebResponseContent> getUnreadMessages()
        {
            return await AjaxService.callService("GetMessages", new List<string[]>
            {
                new string[] { "SessionToken", ContextService.SessionToken },
                new string[] { "GetMessageUnread", "true" }
            });
        }

        public static async Task<WebResponseContent> getEcoData(int location_id)
        {
            return await AjaxService.callService("GetEcoData", new List<string[]>
            {
                new string[] { "idUnitaImmobiliare", location_id.ToString() }
            });
        }

        /// <summary>
        /// The image travels as base64 text in Photo0.
        /// </summary>
        public static async Task<WebResponseContent> saveTicket(string category, string opt_msg, string opt_image_base64)
        {
            return await AjaxService.callService("SaveTicket", new List<string[]>
            {
                new string[] { "Category", category },
                new string[] { "Description", opt_msg },
                new string[] { "Email", ContextService.Useremail },
                new string[] { "Photo0", opt_image_base64 }
            });
        }

        /// <summary>
        /// status is passed through as text in EnablePushNotifications.
        /// </summary>
        public static async Task<WebResponseContent> savePushNotificationOptions(string status)
        {
            return await AjaxService.callService("SaveOptions", new List<string[]>
            {
                new string[] { "SessionToken", ContextService.SessionToken },
                new string[] { "EnablePushNotifications", status }
            });
        }

        /// <summary>
        /// Message ids are sent joined by commas, e.g. "4,7,9".
        /// </summary>
        public static async Task<WebResponseContent> notifyMessageRead(string id_list_comma_separated)
        {
            return await AjaxService.callService("MessageRead", new List<string[]>
            {
                new string[] { "SessionToken", ContextService.SessionToken },
                new string[] { "Messages", id_list_comma_separated }
            });
        }
    }
}
