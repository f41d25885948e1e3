// The console phone: Facebook's addresses are answered by the Facebook stand-in, then the app starts, at
// the address given (such as /Groups.xaml?page=settings) or else at the manifest's page.
using System;
using Facebook;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

WebBrowser.Network = FacebookServer.Page;
return ConsolePhone.Run(typeof(GroupsForWp7.App), args.Length > 0 ? args[0] : null, Console.In, Console.Out);
