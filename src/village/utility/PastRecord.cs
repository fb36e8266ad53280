namespace village.utility{
    public class PastRecord {

        public int worker;
        public int machine;
        public Storage storage = new Storage();
        public FixedResources fixedResources = new FixedResources();

        /// <summary>
        /// Holds the given FixedResources by reference, so later changes to it show in this record.
        /// </summary>
        public PastRecord(FixedResources fixR, int p_machine){
            fixedResources = fixR;
            machine = p_machine;
        }

        public int salary {
            get { return fixedResources.salary; }
        }

        /// <summary>
        /// Example: 3 machines at a machine cost of 10 give 30.
        /// </summary>
        public int maintenance {
            get { return machine * VillageModel.machineCost; }
        }
    }
}
