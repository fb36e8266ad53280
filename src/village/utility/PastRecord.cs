namespace village.utility{
    public class PastRecord {

        public int worker;
        public int machine;
        public Storage storage = new Storage();
        public FixedResources fixedResources = new FixedResources();

        /// <summary>
        /// Holds the given FixedResources by reference, so the round's hires show in this record
        /// until SellerModel.EndTurn charges them and goes on with a copy.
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
