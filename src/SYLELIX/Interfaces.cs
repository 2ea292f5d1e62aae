/*
 * Callback contracts for the UI: hooks at the start and end of showing and hiding, a Load step,
 * and an action exposing a float-returning Callback.
 */
using System;

namespace SYLELIX
{
    public interface IOnShowBegin
    {
        void OnShowBegin();
    }

    public interface IOnShowComplete
    {
        void OnShowComplete();
    }

    public interface IOnHideBegin
    {
        void OnHideBegin();
    }

    public interface IOnHideComplete
    {
        void OnHideComplete();
    }

    public interface ILoadable
    {
        void Load();
    }

    public interface ITAction
    {
        Func<float> Callback { get; }
    }
}
