/*
 * Queues text translation jobs on a singleton component and hands them to _Run one at a time.
 * Process forwards to the shared instance, and Add appends the job and calls Next unless IsBusy.
 * Next takes a job off Tasks and runs it. Run passes a callback that resubmits the job in
 * lowercase when the returned value equals the input apart from letter case.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class TranslationProcessor : SYLELIX.SingletonMono<TranslationProcessor> {

  [Serializable]
  class TranslationData {
    public string code;
    public string text;
    public Action<string> result;
  }

  List<TranslationData> TasksRunning = new List<TranslationData>();

  [SerializeField]
  List<TranslationData> Tasks = new List<TranslationData>();

  /// <summary>
  /// Busy means 100 or more entries in TasksRunning; while busy, Add only queues the job and does
  /// not start one.
  /// </summary>
  bool IsBusy { get { return TasksRunning.Count >= 100; } }

  public static void Process(string code, string text, Action<string> result)
  {
    TranslationProcessor.Instance.Add(code, text, result);
  }

  void Add(string code, string text, Action<string> result)
  {
    Tasks.Add(new TranslationData() { code = code, text = text, result = result });
    if(IsBusy) return;
    Next();
  }

  void Next()
  {
    if(Tasks.Count > 0)
    {
      Run(SYLELIX.Util.RemoveFirst(Tasks));
    }
  }

  void Run(TranslationData data)
  {
    _Run(data, (string value) =>
    {
      // A result that matches the input apart from letter case leads to one retry with lowercase
      // text; the retry is passed no callback, so it cannot repeat.
      if(value.ToLower() == data.text.ToLower())
      {
        Debug.Log("Reprocessing with lowercase: " + data.text);
        data.text = data.text.ToLower();
        _Run(data);
      }
    });
  }

  void _Run(TranslationData data, Action<string> onComplete = null)
  {
    TasksRunning.Add(data);
    TranslationService.Translate(data.code, data.text, (string value) =>
    {
      TasksRunning.Remove(data);
      if(data.result != null) data.result(value);
      if(onComplete != null) onComplete(value);
      Next();
    });
  }

  void LateUpdate()
  {
    if(Tasks.Count == 0 && TasksRunning.Count == 0)
    {
      // This runs in edit mode as well as play mode; once Tasks is empty and no job is still
      // running, the GameObject that carries this singleton is destroyed immediately.
      DestroyImmediate(this.gameObject);
    }
  }
}
