// Stand-in for an HP device (see HpDevice.cs): the console program. It serves the device on this
// machine and reads driver commands from standard input, one a line.
namespace HpDeviceStandIn
{
    using System;
    using System.Linq;
    using OXPd.Domain.Job;
    using OXPd.Domain.Media;
    using OXPd.Domain.Statistics;

    public static class Program
    {
        private const string Usage =
@"HpDeviceStandIn.exe [--ip 127.0.0.1] [--discovery-port 11095] [--service-port N] [--ipps-port N]
commands: status | signin | authorize | credits | startjob print|copy|scan-mail|scan-net
          | endjob print|copy|scan <pages> [color] [deviceJobName] | sheet mono|color
          | reader <vendorId> <productId> | card <contextId> <number> | signout | quit";

        public static int Main(string[] args)
        {
            string ip = "127.0.0.1";
            int discoveryPort = 11095, servicePort = 0, ippsPort = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--ip": ip = args[i + 1]; break;
                    case "--discovery-port": discoveryPort = int.Parse(args[i + 1]); break;
                    case "--service-port": servicePort = int.Parse(args[i + 1]); break;
                    case "--ipps-port": ippsPort = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            HpDevice device = new HpDevice(ip, discoveryPort, servicePort == 0 ? HpDevice.FreePort() : servicePort, ippsPort == 0 ? HpDevice.FreePort() : ippsPort);
            device.Start();
            Console.WriteLine("HP device stand-in on " + ip + ": discovery :" + device.DiscoveryPort + ", services :" + device.ServicePort + ", ipps :" + device.IppsPort);
            Console.WriteLine(Usage);
            DeviceDriver driver = new DeviceDriver(device);
            string jobId = null;
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                try
                {
                    switch (w[0])
                    {
                        case "quit":
                            device.Stop();
                            return 0;
                        case "status":
                            lock (device.State.Lock)
                            {
                                Console.WriteLine("authentication agents: " + string.Join(", ", device.State.AuthenticationAgents.Select(a => a.name + " " + a.authenticationAgent.uri)));
                                Console.WriteLine("authorization: " + (device.State.Authorization == null ? "-" : device.State.Authorization.authorizationAgent.uri));
                                Console.WriteLine("quota: " + (device.State.Quota == null ? "-" : device.State.Quota.quotaAgent.uri));
                                Console.WriteLine("statistics agents: " + string.Join(", ", device.State.StatisticsAgents.Select(a => a.name + " " + a.statisticsAgent.uri)));
                                Console.WriteLine("buttons: " + string.Join(", ", device.State.TopLevelButtons.Select(b => b.id)));
                                Console.WriteLine("owned accessories: " + string.Join(", ", device.State.OwnedAccessories.Select(a => a.vendorId + "/" + a.productId)));
                                Console.WriteLine("ui context: " + device.State.CurrentUiContextId);
                            }
                            break;
                        case "signin":
                            var post = driver.SignIn();
                            Console.WriteLine(post == null ? "no answer" : post.resultCode + " " + (driver.SignedInUser != null ? driver.SignedInUser.userName : post.failureMessage));
                            break;
                        case "authorize":
                            var authorization = driver.Authorize();
                            Console.WriteLine(authorization == null || authorization.userPermissionSet == null ? "no permissions" : string.Join(", ", authorization.userPermissionSet));
                            break;
                        case "credits":
                            var credits = driver.PostAuthCredits();
                            Console.WriteLine(credits == null ? "no answer" : credits.creditsString);
                            break;
                        case "startjob":
                            OXPd.Service.QuotaAgent.JobData job = w[1] == "copy" ? driver.Job(JobCategory.Print, JobDataSource.Scanner)
                                : w[1] == "scan-mail" ? driver.Job(JobCategory.DigitalSend, JobDataSource.Scanner, JobDestination.Email)
                                : w[1] == "scan-net" ? driver.Job(JobCategory.DigitalSend, JobDataSource.Scanner, JobDestination.NetworkFolder)
                                : driver.Job(JobCategory.Print, JobDataSource.NetworkIO, JobDestination.PrintEngine);
                            var limits = driver.StartJob(Guid.NewGuid().ToString(), job);
                            Console.WriteLine(limits == null ? "no answer" : limits.prePromptAction + " total=" + (limits.jobProcessingLimits == null ? "-" : limits.jobProcessingLimits.totalCredits.ToString()));
                            break;
                        case "endjob":
                            jobId = Guid.NewGuid().ToString();
                            uint pages = uint.Parse(w[2]);
                            bool color = w.Length > 3 && w[3] == "color";
                            string name = w.Length > 4 ? w[4] : "stand-in job";
                            var sets = new[] { new PrintedSheetSet { count = pages, frontImpressionClassification = color ? ImpressionClassification.Color : ImpressionClassification.Monochrome, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex } };
                            JobStatisticsData statistics = w[1] == "scan" ? driver.Statistics(JobCategory.DigitalSend, JobDataSource.Scanner, name, null, pages, JobDestination.Email)
                                : w[1] == "copy" ? driver.Statistics(JobCategory.Print, JobDataSource.Scanner, name, sets, 0, JobDestination.PrintEngine)
                                : driver.Statistics(JobCategory.Print, JobDataSource.NetworkIO, name, sets, 0, JobDestination.PrintEngine);
                            Console.WriteLine(string.Join(", ", driver.EndJob(jobId, statistics)));
                            break;
                        case "sheet":
                            driver.PrintedSheetsDelivered(jobId ?? Guid.NewGuid().ToString(), new PrintedSheet { frontImpressionClassification = w[1] == "color" ? ImpressionClassification.Color : ImpressionClassification.Monochrome, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex });
                            Console.WriteLine("sent");
                            break;
                        case "reader":
                            Console.WriteLine(driver.ConnectCardReader(ushort.Parse(w[1]), ushort.Parse(w[2])));
                            break;
                        case "card":
                            driver.SwipeCard(w[1], w[2]);
                            Console.WriteLine("sent");
                            break;
                        case "signout":
                            driver.SignOut();
                            Console.WriteLine("signed out");
                            break;
                        default:
                            Console.WriteLine(Usage);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            device.Stop();
            return 0;
        }
    }
}
