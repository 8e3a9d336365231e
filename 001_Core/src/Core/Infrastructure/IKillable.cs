/*
 * Contract for objects that are stopped through an awaitable Kill call.
 */
using System.Threading.Tasks;

namespace STAmina.Core.Infrastructure
{
    public interface IKillable
    {
        Task Kill();
    }
}
