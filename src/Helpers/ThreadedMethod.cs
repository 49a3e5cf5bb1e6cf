using System;
using System.Collections;

namespace Assets.Scripts.Helpers
{
    public class ThreadedMethod
    {
        public ThreadedMethod(Action action, TimeSpan timeout)
        {
            throw new NotImplementedException();
        }

        public ThreadedMethod(Action action)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitThreadOver()
        {
            throw new NotImplementedException();
        }

        public bool HasTimedOut { get; set; }
    }
}
