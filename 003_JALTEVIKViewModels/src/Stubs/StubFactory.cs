/*
 * Exposes one lazily created shared factory whose Device, Channel and Stream creation methods each
 * return null, whatever arguments they get.
 */
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.Stubs
{
    public class StubFactory
    {
        private static StubFactory _instance;
        public static StubFactory Instance {
            get
            {
                // The first read creates and stores the instance; later reads return that stored
                // one.
                return _instance ?? ( _instance = new StubFactory() );
            }
        }

        /// <summary>
        /// Protected, so outside code reaches the factory through Instance.
        /// </summary>
        protected StubFactory()
        {
            
        }

        public Device CreateDevice()
        {
            return null;
        }

        public Channel CreateChannel(Device dev, int  chNum, string name)
        {
            return null;
        }


        public Stream CreateStream()
        {
            return null;
        }

    }
}
