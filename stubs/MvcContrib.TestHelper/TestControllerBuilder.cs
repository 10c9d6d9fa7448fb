// Stand-in for MvcContrib.TestHelper: gives a controller a fake HttpContext with a working
// in-memory Session, a Request, a Response and a settable User, outside a web server.
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace MvcContrib.TestHelper
{
    public class TestControllerBuilder
    {
        public TestControllerBuilder()
        {
            HttpContext = new FakeHttpContext();
        }

        public HttpContextBase HttpContext { get; private set; }

        public void InitializeController(Controller controller)
        {
            var requestContext = new RequestContext(HttpContext, new RouteData());
            controller.ControllerContext = new ControllerContext(requestContext, controller);
        }

        private class FakeHttpContext : HttpContextBase
        {
            private readonly HttpSessionStateBase session = new FakeSession();
            private readonly HttpRequestBase request = new FakeRequest();
            private readonly HttpResponseBase response = new FakeResponse();

            public override IPrincipal User { get; set; }
            public override HttpSessionStateBase Session { get { return session; } }
            public override HttpRequestBase Request { get { return request; } }
            public override HttpResponseBase Response { get { return response; } }
        }

        private class FakeSession : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public override object this[string name]
            {
                get { object value; return values.TryGetValue(name, out value) ? value : null; }
                set { values[name] = value; }
            }

            public override void Abandon() { values.Clear(); }
        }

        /// <summary>
        /// HttpRequestBase members not overridden throw NotImplementedException, so an action
        /// reading Request fails here, whereas MvcContrib's builder supplies working Form and
        /// QueryString collections.
        /// </summary>
        private class FakeRequest : HttpRequestBase
        {
        }

        private class FakeResponse : HttpResponseBase
        {
        }
    }
}
