/*
 * Holds a named sensor flag whose boolean state is recomputed from a status word masked by
 * StateMask, and notifies bound views whenever that state is assigned.
 */
using MvvmFoundation.Wpf;

namespace FA5xx_Common.Data
{
    public class SensorState :  ObservableObject
    {
        
        public SensorState()
        {
            
        }
        /// <summary>
        /// Assigns the backing fields directly, so construction raises no change notification.
        /// </summary>
        public SensorState(string name, bool state, uint mask)
        {
            _Name = name;
            _State = state;
            StateMask = mask;
        }


        string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
            }
        }
        bool _State;
        public bool State
        {
            get { return _State; }
            set
            {
                _State = value;
                RaisePropertyChanged("State");
            }

        }
        uint _StateMask;
        public uint StateMask
        {
            get { return _StateMask; }
            set { _StateMask = value; }
        }

        /// <summary>
        /// Any set bit under the mask gives false. For example, mask 0x04 with status 0x06 yields
        /// false, and status 0x02 yields true. A mask of 0 always yields true.
        /// </summary>
        public bool SetState(uint state)
        {
            if ((state & _StateMask) != 0)
            {
                State = false;
            }
            else
            {
                State = true;
            }
            return _State;
        }
            
    }
}
