using System;
using System.Collections.Generic;

namespace MiroNex.WebJson
{
    //Информация о загруженности ПК
    [Serializable]
    [GardalorSerializable]
    public class ComputerInfo
    {
        //загруженность процессора %
        public double Cpu { get; set; }
        //занято ОЗУ 
        public double RamMb { get; set; }
        //всего ОЗУ
        public double TotalRamMb { get; set; }
        //загруженность каждого сетевого адаптера
        public List<NetworkAdapterInfo> Adapters { get; set; }
    }
}
