/*
 * Contravariant contract for asynchronously handling a login and password together with a
 * caller-supplied context.
 */
using System.Threading.Tasks;

namespace Authentication
{
    public interface IRequestHandler<in TContext>
    {
        public Task HandleAsync(string login, string pass, TContext context);
    }
}
