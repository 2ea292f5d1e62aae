/*
 * Redeems promotional codes that are registered at run time with a date window, an action and a
 * use limit, and keeps per-code use counts in prefs under PROMOTIONS. Add stores the window as
 * DateTime strings. Validate finds the config, checks the current UTC time against the window,
 * then checks and raises the saved count, saving before it runs the action. Start replaces states
 * with the saved list, so counts held before Start are dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PromoConfig
{
  public string code;
  public string startDate;
  public string endDate;
  public Action action;
  /// <summary>
  /// Number of successful redemptions allowed before Validate returns Redeemed.
  /// </summary>
  public int count = 1;
}

[Serializable]
public class PromoSave
{
  public string code;
  public int count;
}

public class Promotions : SYLELIX.SingletonMono<Promotions>
{
  public List<PromoConfig> codes = new List<PromoConfig>();
  public List<PromoSave> states = new List<PromoSave>();

  public static PromoValidationState Validate(string code)
  {
    return SYLELIX.SingletonMono<Promotions>.Instance.validate(code);
  }

  public static void Add(string code, Action action, DateTime start, DateTime end, int count = 1)
  {
    SYLELIX.SingletonMono<Promotions>.Instance.codes.Add(new PromoConfig()
    {
      code = code,
      action = action,
      startDate = start.ToString(),
      endDate = end.ToString(),
      count = count
    });
  }

  void Start()
  {
    states = SYLELIX.Prefs.GetList<PromoSave>("PROMOTIONS");
  }

  void Save()
  {
    SYLELIX.Prefs.SetList("PROMOTIONS", states);
  }

	PromoValidationState validate(string code)
  {
    // Both sides are trimmed and upper-cased before comparing, so " summer " finds "SUMMER"; if
    // several configs share a code, the first one wins.
    var matchingSchedule = codes.Find(o => o.code.Trim().ToUpper() == code.Trim().ToUpper());
    if(matchingSchedule != null && !string.IsNullOrEmpty(matchingSchedule.startDate) && !string.IsNullOrEmpty(matchingSchedule.endDate))
    {
      var startTime = SYLELIX.Util.Parse<DateTime>(matchingSchedule.startDate);
      var endTime = SYLELIX.Util.Parse<DateTime>(matchingSchedule.endDate);
      var deviceTime = System.DateTime.UtcNow;

      // Both ends of the window are inclusive; outside it the result is Expired even if uses
      // remain.
      if(deviceTime.CompareTo(startTime) >= 0 && deviceTime.CompareTo(endTime) <= 0)
      {
        // The saved count is kept under the configured code, so every spelling of it shares one
        // count.
        var save = states.Find(o => o.code == matchingSchedule.code);
        if(save == null)
        {
          save = new PromoSave() { code = matchingSchedule.code };
          states.Add(save);
        }

        // With count 1, the first call gives Valid and stores 1, and every later call gives
        // Redeemed.
        if(save.count < matchingSchedule.count)
        {
          save.count++;
          Save();
          if(matchingSchedule.action != null)
            matchingSchedule.action();
          return PromoValidationState.Valid;
        }
        return PromoValidationState.Redeemed;
      }
      return PromoValidationState.Expired;
    }
    return PromoValidationState.Invalid;
  }
}
