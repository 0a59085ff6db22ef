/*
 * Registers Razor Pages, server-side Blazor and the app's repositories, Excel exporter and
 * save-dialog service. It then sets up the request pipeline: static files, routing, the Blazor hub
 * and /_Host as the fallback page. Under Electron it also opens the first window.
 */
using System.Threading.Tasks;
using DalviLia.export;
using DalviLia.repositories.appointment;
using DalviLia.repositories.color;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;
using DalviLia.repositories.time;
using DalviLia.services.dialog;
using ElectronNET.API;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace BradaRex
{
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRazorPages();
            services.AddServerSideBlazor();
            AddAppServices(services);
        }

        /// <summary>
        /// The services that the pages inject.
        /// </summary>
        public static void AddAppServices(IServiceCollection services)
        {
            // Every registration is a singleton, so all pages and circuits share one instance for
            // the life of the host. PageTests calls this same method, so the tests resolve exactly
            // these types.
            services.AddSingleton<ISettingsRepository, SettingsRepository>();
            services.AddSingleton<ITimeRepository, TimeRepository>();
            services.AddSingleton<ICompanyRepository, CompanyRepository>();
            services.AddSingleton<IProjectRepository, ProjectRepository>();
            services.AddSingleton<IColorRepository, ColorRepository>();
            services.AddSingleton<IAppointmentRepository, AppointmentRepository>();
            services.AddSingleton<IAppointmentExporterExcel, AppointmentExporterExcel>();
            services.AddSingleton<ISaveDialogService, SaveDialogService>();
        }

        public void Configure(IApplicationBuilder app)
        {
            // Static files are served before routing, so requests for them never reach the
            // endpoints below.
            app.UseStaticFiles();
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapBlazorHub();
                // Any path no endpoint matches renders the _Host page, so deep links into Blazor
                // routes still load the app.
                endpoints.MapFallbackToPage("/_Host");
            });

            // SaveDialogService attaches its dialog to the first window, so the desktop start
            // opens one.
            if (HybridSupport.IsElectronActive)
            {
                // Not awaited, so Configure returns without waiting for the window to open.
                Task.Run(async () => await Electron.WindowManager.CreateWindowAsync());
            }
        }
    }
}
