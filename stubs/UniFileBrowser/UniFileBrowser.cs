// Stand-in for UniFileBrowser (file dialog): the window is an InputField where the user types the path
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// A window is a GameObject "UniFileBrowser" holding an InputField that shows the current folder;
// `type UniFileBrowser PATH` picks PATH (relative to that folder), an empty text cancels.
public class UniFileBrowser
{
    public static readonly UniFileBrowser use = new UniFileBrowser();

    public bool allowMultiSelect;
    private string _path = string.Empty;
    private GameObject _window;
    private Action _closed;

    public void SetPath(string path) { _path = path; }
    public void SendWindowCloseMessage(Action closed) { _closed = closed; }
    public void OpenFileWindow(Action<string> selected) { Open(selected, false); }
    public void OpenFolderWindow(bool showFiles, Action<string> selected) { Open(selected, true); }

    private void Open(Action<string> selected, bool folder)
    {
        if (_window) return;
        _window = new GameObject("UniFileBrowser");
        var field = _window.AddComponent<InputField>();
        field.text = _path;
        field.onEndEdit.AddListener(typed =>
        {
            UnityEngine.Object.Destroy(_window);
            _window = null;
            if (!string.IsNullOrEmpty(typed))
            {
                var path = Path.GetFullPath(Path.Combine(_path, typed));
                if (folder) path = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                selected(path);
            }
            if (_closed != null) _closed();
        });
    }
}
