using System;

namespace MiroNex.WebJson
{
    //состояние одного сетевого адаптера в процентах, следующей сетевой скоростью считается: каналим 100 MBPS, 1 GBPS, 10 GBPS
    [Serializable]
    [GardalorSerializable]
    public class NetworkAdapterInfo
    {
        public NetworkAdapterInfo(string name, double max, double current)
        {
            this.Name = name;
            this.Max = max;
            this.Current = current;
        }

        public string Name { get; private set; }
        
        //текущий максимум (при изменении)
        public double Max { get; private set; }

        public double Current { get; private set; }
    }
}
