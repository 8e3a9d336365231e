/*
 * Strategy contract that changes a given table view model and returns nothing.
 */
using STAmina.Core.ViewModels.Main;

namespace STAmina.Core2
{
    public interface IGeneratorStrategy
    {
        void Adjust(BaseTableViewModel table);
    }
}
