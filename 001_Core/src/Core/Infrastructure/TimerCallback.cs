/*
 * Delegate for timer callbacks that receive one untyped state object.
 */
namespace STAmina.Core.Infrastructure
{
    public delegate void TimerCallback(object state);
}
