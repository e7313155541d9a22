/*
 * Loads cover-page bytes onto preview objects through a preview object service, with an extra
 * check for local files first. FillCoverPage asks FetchLocalCoverPageUrl whether to go on. For a
 * local file, that method looks up a cover page path through the one-tier instance. If none is
 * found, it clears the bytes and the fetch is skipped; otherwise it may overwrite the DTO's cover
 * page URL before the service fetch. An exception during the fetch leaves an empty byte array on
 * the object. UpdateLocalCoverPage resets both the URI and the bytes to null.
 */
using Common.Logging;
using System;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Services;
using Workstation.Model.Utils;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation_Integration;

namespace Workstation.ViewModel.Managers
{
  public class CoverPageManager : ICoverPageManager
  {
    /// <summary>
    /// Returns a new zero-length array on each read; the code sets it after a failed fetch, while
    /// null is set when a local file has no cover page path.
    /// </summary>
    private static byte[] INVALID_COVERPAGE => new byte[0];
    private readonly IPreviewObjectService _previewObjectService;
    private readonly IOnetierSingleInstance _oneTierSingleInstance;
    private static ILog _logger = LogManager.GetLogger(typeof(CoverPageManager).FullName);

    public CoverPageManager(IPreviewObjectService previewObjectService, IOnetierSingleInstance oneTierSingleInstance)
    {
      _previewObjectService = previewObjectService;
      _oneTierSingleInstance = oneTierSingleInstance;
    }

    public async Task FillCoverPage(IPreviewObject previewObject)
    {
      if (previewObject == null)
      {
        _logger.Debug((object) "Escape to load cover page for null object.");
      }
      else
      {
        try
        {
          // Objects that are not LocalFileInfo arrive here as null through the as-cast, and
          // FetchLocalCoverPageUrl returns true for them, so they always reach the service fetch.
          if (!this.FetchLocalCoverPageUrl(previewObject as LocalFileInfo))
            return;
          byte[] numArray = await this._previewObjectService.FetchCoverPage(previewObject);
          previewObject.CoverPage = numArray;
        }
        catch (Exception ex)
        {
          // The null-conditionals keep the log call from throwing when CoverPageUri is null.
          _logger.Debug((object) string.Format("Try to load cover page by url({0}) but failed", (object) previewObject?.CoverPageUri?.AbsolutePath), ex);
          previewObject.CoverPage = INVALID_COVERPAGE;
        }
      }
    }

    public bool UpdateLocalCoverPage(LocalFileInfo localFile)
    {
      // Returns true whenever it does not throw.
      if (localFile == null)
        throw new ArgumentNullException("localFile", "Can't update local cover page Uri while target is null");
      localFile.CoverPageUri = (Uri) null;
      localFile.CoverPage = (byte[]) null;
      return true;
    }

    /// <summary>
    /// Returns false only when a file with a Location gets a blank cover page path back. When the
    /// path found differs from OriginalCoverPageUrl, it is copied into
    /// PreviewObjectDTO.CoverPageUrl; an equal path leaves the DTO untouched.
    /// </summary>
    private bool FetchLocalCoverPageUrl(LocalFileInfo localFile)
    {
      if (string.IsNullOrEmpty(localFile?.Location))
        return true;
      string localCoverPage = this._oneTierSingleInstance.GetLocalCoverPage(localFile.Location);
      if (string.IsNullOrWhiteSpace(localCoverPage))
      {
        localFile.CoverPage = (byte[]) null;
        return false;
      }
      if (!(localCoverPage != localFile.OriginalCoverPageUrl))
        return true;
      localFile.PreviewObjectDTO.CoverPageUrl = localCoverPage;
      return true;
    }
  }
}
