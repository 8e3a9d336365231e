/*
 * Contract with a single call that refreshes the menu.
 */
namespace STAmina.Core4.Infrastructure
{
    public interface IMenuUpdater
    {
        void UpdateMenu();
    }
}
