/*
 * Runs as a background task that makes sure a mail folder holds every sub folder named in its
 * folder configuration, creating each one that is missing. AddArguments must be called before the
 * run, because ThreadStartProcedure reads the folder pointer and configuration it stores. The run
 * can end early when Stop is set.
 */
namespace DALLEVIO
{
  using System;

  using QuantumSystem.Insight.Core;
  using QuantumSystem.Insight.Core.DataSource;
  using QuantumSystem.Insight.Core.DataSource.Config;

  internal class CSubFolderRefresh : 
    Task, IDisposable
  {
    private FolderConfig _mFolderConfig;

    unsafe private IMsgStore* _pMsgStore;
    unsafe private CQSMAPIFolder* _pMAPIFolder;

    private void Initialize() {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public CSubFolderRefresh() {
    }

    unsafe public void AddArguments(CQSMAPIFolder* pMAPIFolder, 
      FolderConfig folderCfg, CMsgStore* pMsgStore)
    {

      _pMAPIFolder = pMAPIFolder;
      _mFolderConfig = folderCfg;
      _pMsgStore = (IMsgStore*)pMsgStore;

    }//AddArguments

    /// <summary>
    /// Creates under the folder the sub folders that the folder's configuration lists and that
    /// are not there yet, until Stop is set.
    /// </summary>
    unsafe public override void ThreadStartProcedure()
    {
      IMAPIFolder* folder = (IMAPIFolder*)_pMAPIFolder;
      System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
      // Existing sub folder display names are collected first; the later check uses List.Contains,
      // so matching is exact and case-sensitive.
      IMAPIFolder*[] subFolders = OMAPI.GetHierarchy(folder);
      for (int i = 0; i < subFolders.Length; i++)
      {
        names.Add(OMAPI.GetProp((IUnknown*)subFolders[i], MAPI.PR_DISPLAY_NAME) as string);
      }

      foreach (string name in _mFolderConfig.SubFolders)
      {
        // Stop is checked before each creation, so folders created before it was set are kept.
        if (Stop)
        {
          break;
        }
        if (!names.Contains(name))
        {
          OMAPI.CreateFolder(folder, name);
          // Recording the new name means a name listed twice in the configuration creates only one
          // folder.
          names.Add(name);
        }
      }
    }//ThreadStartProcedure

    protected virtual void Dispose(bool disposing) {
    }//Dispose

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }//Dispose
  }//CSubFolderRefresh
}//DALLEVIO
