// Stand-in for the robot controller: its FTP server (port 21) over the controller's folder, with FubarDev.FtpServer.
using System;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace DeviceStandIn.Controller
{
	/// <summary>Serves a folder as "/" on an address and port, to whatever user the client sends.</summary>
	public sealed class ControllerFtp : IDisposable
	{
		private readonly ServiceProvider services;
		private readonly IFtpServerHost host;

		public ControllerFtp(string folder, string address, int port)
		{
			var collection = new ServiceCollection();
			collection.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
			collection.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
			collection.Configure<DotNetFileSystemOptions>(options =>
			{
				options.RootPath = folder;
				options.AllowNonEmptyDirectoryDelete = true;
			});
			collection.Configure<FtpServerOptions>(options =>
			{
				options.ServerAddress = address;
				options.Port = port;
			});
			collection.AddFtpServer(builder => builder.UseDotNetFileSystem());
			collection.AddSingleton<IMembershipProvider, AnyUserMembershipProvider>();
			services = collection.BuildServiceProvider();
			host = services.GetRequiredService<IFtpServerHost>();
			host.StartAsync(CancellationToken.None).Wait();
		}

		public void Dispose()
		{
			host.StopAsync(CancellationToken.None).Wait();
			services.Dispose();
		}

		/// <summary>Accepts every user name and password, as the controller accepts its FTP user.</summary>
		private sealed class AnyUserMembershipProvider : IMembershipProvider
		{
			public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
			{
				var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "controller");
				return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
			}
		}
	}
}
