/*
 * Runs the rest of the pipeline, then redirects any request still answered with 404 to
 * /index.html.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;


namespace MiroNex.Middleware

{
    class NotFoundMiddleware
    {
        private readonly RequestDelegate _next;

        public NotFoundMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Awaited first so the check sees the status code later components set.
            await _next.Invoke(context);

            if (context.Response.StatusCode == 404)
            {
                context.Response.Redirect("/index.html");
            }
        }
    }
}
