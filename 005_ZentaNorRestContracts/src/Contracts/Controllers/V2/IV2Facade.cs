/*
 * Gathers the V2 API areas behind one object. Unlike the V1 facade, every property has a setter,
 * so an implementation of any single area can be replaced on an existing facade.
 */
namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    public interface IV2Facade
    {
        ICabinet Cabinet { get; set; }

        IContainer Container { get; set; }

        ISearch Search { get; set; }

        IUser User { get; set; }

        IDocument Document { get; set; }

        ICommand Command { get; set; }

        IDataProtection DataProtection { get; set; }

        IService Service { get; set; }

        IHomePage HomePage { get; set; }

        IAdmin Admin { get; set; }
    }
}
