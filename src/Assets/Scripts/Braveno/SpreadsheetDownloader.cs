/*
 * Edit-mode component holding a web request, an output folder and a completion callback.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class SpreadsheetDownloader : MonoBehaviour {
    private WWW _wwwRequest;
    private string _outputFileDir;
    private Action _completeCallback;
}
