/*
 * Declares processing of an uploaded stream and its file name into an MVC action result.
 */
using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    public interface IImportXMLManager
    {
        Task<IActionResult> Process(Stream streamFile, string fileName);
    }
}
