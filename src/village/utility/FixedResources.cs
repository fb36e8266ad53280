/*
 * Computes payroll: each fixed worker costs VillageModel.laborCost, and each flexible worker adds
 * its own salary, so 2 fixed at 10 plus one flexible at 15 give 35. WorkerPerishHandler ages
 * flexible workers by one period.
 */
using System.Collections.Generic;
using village.utility;

namespace village.utility{
    public class FixedResources {

        public class Worker
        {
            public enum Status { Fulltime, Parttime }
            public Status status;
            public int salary;
            public int duration;
            public Worker( int p_salary, int p_duration, Status s){
                salary = p_salary;
                duration = p_duration;
                status = s;
            }
        }

        public int fixedWorker;
        public List< Worker> flexibleWokers = new List<Worker>();
        public int salary {
            get {
                int tmp = fixedWorker * VillageModel.laborCost;
                foreach (Worker w in flexibleWokers) {
                    tmp += w.salary; 
                }
                return tmp;
            }
        }

        public void WorkerPerishHandler(){
            foreach (Worker w in flexibleWokers){
                w.duration--;
            }
            // Workers whose duration reaches zero are removed, so one with duration 1 leaves on
            // this call.
            flexibleWokers.RemoveAll(x => x.duration <= 0);
        }
    }
}
