namespace PassengerTransportTycoon
{
    /// <summary>
    /// Fixed game tuning values.
    /// </summary>
    public static class Config
    {
        // Facility 3 has one counter per seat level, facilities 4 and 8 have two platforms.
        public const int Facility_SM_Max_Level2 = 4;
        public const int Train_Queue_Total = 2;
        public const int Facility_Max_Level2 = 30;
        public const int Facility_Max_Level3 = 30;
        public const int Park_Max_Level2_3 = 20;

        // Machines per building, building level cap, and one skin every 10 levels.
        public const int Building_Machine_Max = 6;
        public const int Building_Max_Level = 100;
        public const int Building_Skin_Total = 10;

        public const int Task_Max_Show_Count = 3;

        // Seconds.
        public const int Offline_Award_MaxTime = 7200;
        public const int Offline_Award_Interval = 60;
        public const int Double_Earn_Interval = 240;
        public const int Ad_UI_Pop_Interval = 90;
        public const int Vending_Interval = 180;

        // Percent chance of the high VIP reward.
        public const int VIP_Car_High_Award_Prob = 30;

        public const int MAX_PERSON = 60;
        public const int Passenger_Skin_Total = 11;
        public const int Car_Skin_Total = 5;
    }
}
