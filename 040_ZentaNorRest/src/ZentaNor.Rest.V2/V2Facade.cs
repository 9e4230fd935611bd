/*
 * Groups the V2 controller interfaces into one object. The constructor receives nine controllers
 * and stores each in a settable property. DataProtection is not a constructor argument, so it
 * stays null until something assigns it.
 */
using ZentaNor.Rest.Contracts.Controllers.V2;

namespace ZentaNor.Rest.V2
{
    public class V2Facade : IV2Facade
    {
        public V2Facade(
            IContainer container
            , ISearch search
            , IUser user
            , IDocument document
            , ICommand command
            , ICabinet cabinet
            , IService service
            , IHomePage homePage
            , IAdmin admin)
        {
            Container = container;
            Search = search;
            User = user;
            Document = document;
            Command = command;
            Cabinet = cabinet;
            Service = service;
            HomePage = homePage;
            Admin = admin;
        }

        public IContainer Container { get; set; }

        public ISearch Search { get; set; }

        public IUser User { get; set; }

        public IDocument Document { get; set; }

        public ICommand Command { get; set; }

        public ICabinet Cabinet { get; set; }
        
        public IDataProtection DataProtection { get; set; }

        public IService Service { get; set; }

        public IHomePage HomePage { get; set; }

        public IAdmin Admin { get; set; }
    }
}
