/*
 * A Unity extension that, once added to a container, maps ILorsaZaCommunicationService to
 * LorsaZaCommunicationService.
 */
using Unity;
using Unity.Extension;


namespace ZentaNor.LorsaZa.Application.Service
{
    public class ServiceModule : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<ILorsaZaCommunicationService, LorsaZaCommunicationService>();
        }
    }
}
