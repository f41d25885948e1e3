// The console phone: Facebook's addresses are answered by the Facebook stand-in, then the app starts.
using System;
using Facebook;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

WebBrowser.Network = FacebookServer.Page;
return ConsolePhone.Run(typeof(GroupsForWp7.App), Console.In, Console.Out);
