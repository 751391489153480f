// Stands in for the dialogs MAUI's Android host shows for Page.DisplayAlert and DisplayActionSheet. MAUI hands an
// alert to the platform only for a page with a handler (a platform view) in a window with one; on a phone every page
// shown gets one. Here the window, its Shell and the Shell's pages get handlers without a view (Attach), and the
// window's services answer MAUI's alert and action-sheet hooks (the keyed services "Microsoft.Maui.Controls.
// DisplayAlert" and "...DisplayActionSheet"): each dialog is written to the host's output ("host: MAUI alert ...")
// and kept in Shown; nobody is there to read it, so it is dismissed at once, as with its cancel button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Stubs.Maui {
    public static class HostAlerts {
        private static readonly List<string> ShownAlerts = new List<string>();

        /// <summary>
        /// The dialogs shown, in order, as "TITLE: MESSAGE".
        /// </summary>
        public static IReadOnlyList<string> Shown {
            get {
                lock (ShownAlerts) {
                    return ShownAlerts.ToArray();
                }
            }
        }

        /// <summary>
        /// Gives the window, its Shell and the Shell's pages their (viewless) handlers.
        /// </summary>
        internal static void Attach(Window window, IServiceProvider services) {
            var context = new MauiContext(new DialogServices(services));
            window.Handler = new HostWindowHandler();
            window.Handler.SetMauiContext(context);
            window.Handler.SetVirtualView(window);
            var pages = window.Page is Shell shell
                ? shell.Items.SelectMany(i => i.Items).SelectMany(s => s.Items).Select(c => c.Content as Page).Prepend(shell)
                : new[] { window.Page };
            foreach (var page in pages.Where(p => p != null && p.Handler == null)) {
                page.Handler = new HostViewHandler();
                page.Handler.SetMauiContext(context);
                page.Handler.SetVirtualView(page);
            }
        }

        private static void Record(Page page, string title, string message, string buttons) {
            lock (ShownAlerts) {
                ShownAlerts.Add(title + ": " + message);
            }
            Essentials.Host.WriteLine("host: MAUI alert on {0}: \"{1}\" \"{2}\" [{3}], dismissed", page.GetType().FullName, title, message, buttons);
        }

        private sealed class DialogServices : IServiceProvider, IKeyedServiceProvider {
            private readonly IServiceProvider _services;

            internal DialogServices(IServiceProvider services) {
                _services = services;
            }

            public object GetService(Type serviceType) {
                return _services.GetService(serviceType);
            }

            public object GetKeyedService(Type serviceType, object serviceKey) {
                switch (serviceKey as string) {
                    case "Microsoft.Maui.Controls.DisplayAlert":
                        return new Func<Page, AlertArguments, Task<bool>>((page, alert) => {
                            Record(page, alert.Title, alert.Message, string.Join(", ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                            return Task.FromResult(false);
                        });
                    case "Microsoft.Maui.Controls.DisplayActionSheet":
                        return new Func<Page, ActionSheetArguments, Task<string>>((page, sheet) => {
                            Record(page, sheet.Title, "", string.Join(", ", sheet.Buttons.Append(sheet.Cancel).Where(b => b != null)));
                            return Task.FromResult(sheet.Cancel);
                        });
                }
                return (_services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
            }

            public object GetRequiredKeyedService(Type serviceType, object serviceKey) {
                return GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType + " for key " + serviceKey);
            }
        }

        private sealed class HostWindowHandler : ElementHandler<IWindow, object>, IWindowHandler {
            internal HostWindowHandler() : base(ElementHandler.ElementMapper) {
            }

            protected override object CreatePlatformElement() {
                return new object();
            }
        }

        private sealed class HostViewHandler : ViewHandler<IView, object> {
            internal HostViewHandler() : base(ViewHandler.ViewMapper) {
            }

            protected override object CreatePlatformView() {
                return new object();
            }
        }
    }
}
