using System;
using Aras.IOM;
using InnovatorServer;
using Xunit;

namespace Aras.Tests.Iom
{
    /// <summary>The client library stand-in against the server stand-in, started on a free loopback port.</summary>
    public sealed class InnovatorServerTests : IDisposable
    {
        private readonly InnovatorServerHost _server = new InnovatorServerHost();

        public InnovatorServerTests()
        {
            _server.Start(0, new[] { "plm" });
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void LoginAddAndGetBack()
        {
            var connection = new HttpServerConnection(_server.Url, "plm", "admin", "innovator");
            Assert.False(connection.Login().isError());
            var innovator = new Innovator(connection);

            Item add = innovator.newItem("PackageDefinition", "add");
            add.setProperty("name", "com.example.pkg");
            Item added = add.apply();
            Assert.False(added.isError(), added.ToString());

            Item get = innovator.newItem("PackageDefinition", "get");
            get.setProperty("name", "com.example.pkg");
            get.setAttribute("select", "id,name");
            Item found = get.apply();
            Assert.Equal(1, found.getItemCount());
            Assert.Equal(added.getID(), found.getItemByIndex(0).getID());
            Assert.Equal("com.example.pkg", found.getProperty("name"));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Item login = new HttpServerConnection(_server.Url, "plm", "admin", "wrong").Login();
            Assert.True(login.isError());
            Assert.NotEqual("0", login.getErrorCode());
        }

        [Fact]
        public void GetThatFindsNothingIsFaultZero()
        {
            var connection = new HttpServerConnection(_server.Url, "plm", "admin", "innovator");
            Item result = new Innovator(connection).applyAML("<AML><Item type='PackageDefinition' action='get'><name>missing</name></Item></AML>");
            Assert.True(result.isError());
            Assert.Equal("0", result.getErrorCode());
        }
    }
}
