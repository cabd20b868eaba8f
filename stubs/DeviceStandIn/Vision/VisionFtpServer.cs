// Stand-in for the vision server's FTP: its folder on port 21 of its own address, for the user the client sends.
using System;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceStandIn.Vision
{
	public sealed class VisionFtpServer : IDisposable
	{
		private readonly ServiceProvider services;
		private readonly IFtpServerHost host;

		private VisionFtpServer(IPAddress address, string folder)
		{
			var collection = new ServiceCollection();
			collection.AddFtpServer(builder => builder.UseDotNetFileSystem());
			collection.AddSingleton<IMembershipProvider, AnyUserMembership>();
			collection.Configure<FtpServerOptions>(options => { options.ServerAddress = address.ToString(); options.Port = 21; });
			collection.Configure<DotNetFileSystemOptions>(options => options.RootPath = folder);
			this.services = collection.BuildServiceProvider();
			this.host = this.services.GetRequiredService<IFtpServerHost>();
		}

		public static VisionFtpServer Start(IPAddress address, string folder)
		{
			var server = new VisionFtpServer(address, folder);
			server.host.StartAsync().Wait();
			return server;
		}

		public void Dispose()
		{
			this.host.StopAsync().Wait();
			this.services.Dispose();
		}

		/// <summary>Any user name and password logs in, to the whole folder.</summary>
		private sealed class AnyUserMembership : IMembershipProvider
		{
			public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
			{
				var identity = new ClaimsIdentity(new[] { new Claim(ClaimsIdentity.DefaultNameClaimType, username) }, "stand-in");
				return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
			}
		}
	}
}
