// Stand-in for MvcContrib.TestHelper.Fakes: a user with a name and roles, for tests.
using System.Linq;
using System.Security.Principal;

namespace MvcContrib.TestHelper.Fakes
{
    public class FakeIdentity : IIdentity
    {
        public FakeIdentity(string name)
        {
            Name = name;
        }

        public string AuthenticationType { get { return "Fake"; } }
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(Name); } }
        public string Name { get; private set; }
    }

    public class FakePrincipal : IPrincipal
    {
        private readonly string[] roles;

        public FakePrincipal(IIdentity identity, string[] roles)
        {
            Identity = identity;
            this.roles = roles ?? new string[0];
        }

        public IIdentity Identity { get; private set; }

        public bool IsInRole(string role)
        {
            return roles.Contains(role);
        }
    }
}
