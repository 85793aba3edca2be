using System;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class ServerProblemsInfo
    {
        //Есть ли проблемы с лицензией (переход с истекшей, отсутствие, 2 сетевых)
        public bool LicenseProblem { get; set; }

        //   Не проходит синхронизация справочника оборудования
        public bool NoConfigSynchronization { get; set; }

        //Перегрузка подсистем
        public bool SubSystemsOverload { get; set; }

        //Активирован резервный режим
        public bool ReservedModeActivated { get; set; }


        public ArchiveErrors ArchiveErrors { get; set; }
    }
}
