
/*
 * Declares a Listener type that holds no state and has only an empty constructor.
 */
namespace coonda.listener
{
    class Listener
    {
        public Listener()
        {
        }

    }
}
