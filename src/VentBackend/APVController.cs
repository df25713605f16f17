/*
 * Adapts inspiratory pressure once per breath so that measured tidal volume moves toward a target.
 * start resets the state and sets 15 as the starting pressure. Each update then stores the
 * breath's VP_mess and Vti_mess in five-slot ring buffers. Until five breaths are stored, update
 * only clamps the pressure. After that it takes a bounded step based on the mean volume and the
 * median VP. sleep turns the output off.
 */
using System;

namespace VentBackend
{


    /// <summary>The pressure controller for an APV mode.</summary>
    class APVController : IAPVController
    {
        private const int filterWidth = 5;

        public float P_control;
        public bool Active;
        public bool P_limit;

        private float Vt_target;

        private float[] fracVPStack;
        private float fracVPFilter;

        private int iStackIndx;
        private int nBreathCounter;

        private float[] volTidalStack;
        private float volTidalSum;
        private float volTidalFilter;

        public APVController()
        {
            this.volTidalStack = new float[filterWidth];
            this.fracVPStack = new float[filterWidth];
        }

        float IAPVController.getControl_Pinsp()
        {
            // A huge negative value marks the controller as inactive to callers.
            return Active ? this.P_control : -1000000.0f;
        }

        public void sleep()
        {
            this.Active = false;
        }

        public void start()
        {
            // A count of -1 makes the first update after start a warm-up call that records no
            // measurements.
            this.nBreathCounter = -1;
            this.iStackIndx = 0;
            this.volTidalSum = 0;
            this.resetFilter(this.volTidalStack);
            this.resetFilter(this.fracVPStack);
            this.P_control = 15f;
            this.Active = true;
        }

        public void update(int T_set, float Vt_set, float Pee_set, float Pmax_set, float VP_mess, float Vti_mess, float Vte_mess)
        {
            this.Vt_target = Vt_set;
            this.P_limit = false;
            if (this.nBreathCounter >= 0)
            {
                // Keeps a running sum by removing the value about to be overwritten before adding
                // the new one.
                this.volTidalSum -= this.volTidalStack[this.iStackIndx];
                this.fracVPStack[this.iStackIndx] = VP_mess;
                this.volTidalStack[this.iStackIndx] = Vti_mess;
                this.volTidalSum += this.volTidalStack[this.iStackIndx];
                this.iStackIndx = (this.iStackIndx + 1) % filterWidth;

                // each time a breath has been completed increment breath counter
                if (this.nBreathCounter < filterWidth) this.nBreathCounter++;

                // filtered VP and Vt estimates
                this.fracVPFilter = this.filterMedian(this.fracVPStack, this.nBreathCounter);
                // The divisor is at least 1 here because the counter was just raised, and it never
                // exceeds 5.
                this.volTidalFilter = this.volTidalSum / this.nBreathCounter;

                // expend a 5 breath to have an estimated Vt
                if (this.nBreathCounter >= filterWidth)
                    this.controlPressure(Pee_set, Pmax_set);
                else
                    this.P_control = this.limitatePressure(this.P_control, Pmax_set - Pee_set);

            }
            else
            {
                // The measurements from this first call are discarded, and filling starts at slot
                // 0 on the next call.
                this.nBreathCounter = 0;
                this.iStackIndx = 0;
                this.P_control = this.limitatePressure(this.P_control, Pmax_set - Pee_set);
            }
        }

        private float limitatePressure(float P, float Plimit)
        {
            if (P > Plimit) { this.P_limit = true; return Plimit; }
            else { return P; }
        }

        private void controlPressure(float Pee_set, float Pmax_set)
        {
            // Example: with a target of 500, a mean of 400 and a median VP of 25, the step is
            // 0.2·100/25 = 0.8. With a VP of 5 the step would be 4, which the next line clamps to
            // 2.
            float hDelta_P = 0.2f * (this.Vt_target - this.volTidalFilter) / this.fracVPFilter;
            hDelta_P = Math.Max(-2f, Math.Min(2f, hDelta_P));
            this.P_control = this.limitatePressure(this.P_control + hDelta_P, Pmax_set - Pee_set);
            // The floor of 5 is applied after the limit, so it wins when Pmax_set−Pee_set is below
            // 5, even though P_limit is set.
            this.P_control = Math.Max(this.P_control, 5f);
        }

        private void resetFilter(float[] data)
        {
            for (int i = 0; i < data.Length; i++) data[i] = 0f;
        }

        /// <summary>
        /// The whole buffer is sorted, zeros included. Only the full-window value reaches
        /// controlPressure, where count 5 gives n=4, which is even, so it returns vals[2], the
        /// middle of five samples.
        /// </summary>
        private float filterMedian(float[] data, int count)
        {
            int n = count - 1;
            float[] vals = (float[]) data.Clone();
            Array.Sort<float>(vals);
            // odd or even cases
            if (n % 2 != 0)
            {
                n = n / 2;
                float X1 = vals[n];
                return (X1 + vals[n + 1]) / 2f;
            }
            else
                return vals[n / 2];
        }

    }
}
