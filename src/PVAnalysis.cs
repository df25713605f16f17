/*
 * Estimates characteristic pressures from one breath's pressure–volume samples by fitting V = a1 +
 * a2 / (1 + exp((a3 − P) / a4)) with Levenberg–Marquardt least squares. eval sets initial guesses
 * for the inspiratory and expiratory ranges and calls fit_venegas, which iterates mrqmin. mrqmin
 * builds the normal equations with mrqcof, solves them with gaussj and adapts the damping. Arrays
 * are 1-based with index 0 unused, and all work buffers are static, so every call shares them.
 */
using UnityEngine;

public static class PVAnalysis
{
    public const int NUMVENEGASPAR = 4;
    public const int MAXIT = 20;
    public const float OFF_VALUE = -1e+06f;
    /// <summary>
    /// A fit is used only if its coefficient of determination exceeds this value.
    /// </summary>
    public const float MINIMUM_R2 = 0.96f;

    private const int MAXVENEGASPAR = 4;
    private static float mrqmin_ochisq;
    private static float mrqmin_sig2i;

    public static int eval(float[] Pressure, float[] Volume,
                           int BeginOfInspiration, int NumInspSamples,
                           int BeginOfExpiration, int NumExpSamples,
                           out float LIP,
                           out float UIP,
                           out float PDR)
    {
        int err = 0;
        LIP = OFF_VALUE;
        UIP = OFF_VALUE;
        PDR = OFF_VALUE;

        int MaxSamples = Volume.Length;

        // The early exit needs both phases under 10 samples; a phase with 1 to 9 samples is still
        // fitted.
        if (NumInspSamples < 10 && NumExpSamples < 10)
            return -1;
        float STDDEV = 3;
        float[] parameter = new float[5];
        float[] err_parameter = new float[5];
        float r2 = 0;

        if (NumInspSamples > 0) {
	        if (MaxSamples < BeginOfInspiration + NumInspSamples)
		        return -1;
	        // Initial guesses: a1 and a2 come from the first and last volume, a3 is the mean of
	        // the end pressures, and a4 = (a3 + 3) / 5. For example, end pressures 5 and 35 give
	        // a3 = 20 and a4 = 4.6.
	        parameter[1] = Volume[BeginOfInspiration];
	        parameter[2] = Volume[BeginOfInspiration + NumInspSamples - 1];
	        parameter[3] = 0.5f * (Pressure[BeginOfInspiration] +
			                        Pressure[BeginOfInspiration + NumInspSamples - 1]);
	        parameter[4] = (parameter[3] + STDDEV) / 5;
	        err = fit_venegas(Pressure,
			                Volume,
			                STDDEV,
			                BeginOfInspiration, NumInspSamples,
			                parameter, err_parameter,
			                ref r2);
	        if (err == 0 && r2 > MINIMUM_R2) {
		        // The points sit two widths either side of the sigmoid centre; for example, a3 =
		        // 20 and a4 = 2.5 give LIP 15 and UIP 25.
		        LIP = parameter[3] - 2 * parameter[4];
		        UIP = parameter[3] + 2 * parameter[4];
	        }
        }
        if (NumExpSamples > 0) {
	        // Returning here keeps any LIP and UIP already set by the inspiratory fit.
	        if (MaxSamples < BeginOfExpiration + NumExpSamples)
		        return -1;
	        parameter[1] = Volume[BeginOfExpiration + NumExpSamples - 1];
	        parameter[2] = Volume[BeginOfExpiration];
	        parameter[3] = 0.5f * (Pressure[BeginOfExpiration] +
			                        Pressure[BeginOfExpiration + NumExpSamples - 1]);
	        parameter[4] = (parameter[3] + STDDEV) / 5;
	        err = fit_venegas(Pressure,
			                Volume,
			                STDDEV,
			                BeginOfExpiration, NumExpSamples,
			                parameter, err_parameter,
			                ref r2);
	        if (err == 0 && r2 > MINIMUM_R2) {
		        PDR = parameter[3] + 2 * parameter[4];
	        }
        }

        // err holds the result of the last fit attempted, so an expiratory result replaces an
        // inspiratory one.
        return err;
    }

    /// <summary>
    /// Evaluates the model at x and writes its partial derivatives for a1..a4 into dyda. exp((a3 −
    /// x)/a4) equals arg − 1, which the derivatives reuse. With a4 = 0 it returns -1 and leaves y
    /// unchanged.
    /// </summary>
    private static int venegas(float x, float[] a,
                               ref float y, float[] dyda)
    {
        float arg;
        int ret = 0;

        if (a[4] != 0.0f) {
            arg = 1 + Mathf.Exp((a[3] - x) / a[4]);
            y = a[1] + a[2] / arg;

            dyda[1] = 1;
            dyda[2] = 1 / arg;
            dyda[3] = -a[2] * (arg - 1) / (a[4] * arg * arg);
            dyda[4] = a[2] * (arg - 1) * (a[3] - x) / (a[4] * a[4] * arg * arg);
        }
        else {
            dyda[1] = 1;
            dyda[2] = 0;
            dyda[3] = 0;
            dyda[4] = 0;
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// Sums over samples offset..offset+ndata−1 the lower triangle of alpha (weighted products of
    /// derivatives), beta (weighted residual times derivative) and chisq (weighted squared
    /// residual), then mirrors alpha. A model failure aborts with -1 and leaves partial sums.
    /// </summary>
    private static int mrqcof(float[] x, float[] y, float sig2i,
                              int offset, int ndata, float[] a,
                              int ma, float[,] alpha, float[] beta,
                              ref float chisq)
    {
        int i, j, k, l, m;
        float ymod = 0, wt, dy;

        for (j = 1; j <= ma; j++) {
	        for (k = 1; k <= j; k++)
		        alpha[j, k] = 0;
	        beta[j] = 0;
        }
        chisq = 0;
        for (i = offset; i < offset + ndata; i++) {
	        if (venegas(x[i], a, ref ymod, mrqcof_dyda) != 0)
		        return -1;
	        dy = y[i] - ymod;
	        j = 0;
	        for (l = 1; l <= ma; l++) {
		        wt = mrqcof_dyda[l] * sig2i;

		        j++;
		        k = 0;
		        for (m = 1; m <= l; m++)
			        alpha[j, ++k] += wt * mrqcof_dyda[m];

		        beta[j] += dy * wt;
	        }
	        chisq += dy * dy * sig2i;
        }

        for (j = 2; j <= ma; j++)		// fill in the other half of the symmetric matrix
	        for (k = 1; k < j; k++)
		        alpha[k, j] = alpha[j, k];

        return 0;
    }

    private static float[] mrqcof_dyda = new float[5];


    private static void SWAP1(ref float a, ref float b)
    {
        float dum = a;
        a = b;
        b = dum;
    }

    /// <summary>
    /// Gauss–Jordan elimination with full pivoting replaces a by its inverse and b by the solution;
    /// the fixed five-element index arrays limit n to 4. It returns -1 on a zero pivot, meaning the
    /// matrix is singular.
    /// </summary>
    private static int gaussj(float[,] a, int n, float[] b)
    {
        int[] ipiv = new int[5];
        int[] indxr = new int[5];
        int[] indxc = new int[5];
        int i, icol, irow, j, k, lLocal;
	    float big, dum, pivinv;

	    irow = icol = 0;
	    for (j = 1; j <= n; j++) ipiv[j] = 0;
	    for (i = 1; i <= n; i++) {
		    big = 0.0F;
		    for (j = 1; j <= n; j++)
			    if (ipiv[j] != 1)
				    for (k = 1; k <= n; k++) {
					    if (ipiv[k] == 0) {
						    if (Mathf.Abs(a[j, k]) >= big) {
							    big = Mathf.Abs(a[j, k]);
							    irow = j;
							    icol = k;
						    }
					    }
				    }
		    // Row swaps move the pivot onto the diagonal; the implied column swap is only recorded
		    // in indxr and indxc.
		    ++(ipiv[icol]);
		    if (irow != icol) {
			    for (lLocal = 1; lLocal <= n; lLocal++)
				    SWAP1(ref a[irow, lLocal], ref a[icol, lLocal]);
			    SWAP1(ref b[irow], ref b[icol]);
		    }
		    indxr[i] = irow;
		    indxc[i] = icol;
		    if (a[icol, icol] == 0.0) {
			    return -1;
		    }
		    pivinv = 1.0f / a[icol, icol];
		    a[icol, icol] = 1;
		    for (lLocal = 1; lLocal <= n; lLocal++) a[icol, lLocal] *= pivinv;
		    b[icol] *= pivinv;
		    for (lLocal = 1; lLocal <= n; lLocal++)
			    if (lLocal != icol) {
				    dum = a[lLocal, icol];
				    a[lLocal, icol] = 0.0F;
				    for (j = 1; j <= n; j++) a[lLocal, j] -= a[icol, j] * dum;
				    b[lLocal] -= b[icol] * dum;
			    }
	    }
	    // Undoes the recorded column interchanges in reverse order, so the inverse's columns come
	    // out in their original order.
	    for (lLocal = n; lLocal >= 1; lLocal--) {
		    if (indxr[lLocal] != indxc[lLocal]) {
			    for (k = 1; k <= n; k++)
				    SWAP1(ref a[k, indxr[lLocal]], ref a[k, indxc[lLocal]]);
		    }
	    }
        return 0;
    }

    /// <summary>
    /// Reorders a covariance matrix for fitted parameters. Here k and j start at ma and fall
    /// together, so each swap exchanges a row or column with itself.
    /// </summary>
    private static void covsrt(float[,] covar, int ma)
    {
        int i, j;
        int k = ma;

        for (j = ma; j >= 1; j--) {
	        for (i = 1; i <= ma; i++)
                SWAP1(ref covar[i, k], ref covar[i, j]);
	        for (i = 1; i <= ma; i++)
		        SWAP1(ref covar[k, i], ref covar[j, i]);
	        k--;
        }
    }

    /// <summary>
    /// Performs one damped step. A negative alambda starts a fit by setting the noise weight,
    /// alambda = 0.001, and the initial alpha, beta and chisq. alambda = 0 finishes the fit and
    /// leaves the covariance, the inverse of alpha, in covar.
    /// </summary>
    private static int mrqmin(float[] x, float[] y, float stddev,
                              int offset, int ndata,
                              float[] a, int ma,
                              float[,] covar, float[,] alpha,
                              ref float chisq, ref float alambda)
    {
        int			i, j, k, l;
        int			range;

        if (alambda < 0) {		// initialization
	        mrqmin_sig2i = 1.0f / (stddev * stddev);		// Constant, assuming normal noise.
	        alambda = 0.001f;
	        range = mrqcof(x, y, mrqmin_sig2i, offset, ndata, a, ma, alpha, mrqmin_beta, ref chisq);
			if (range != 0)
		        return range;
	        mrqmin_ochisq = chisq;
	        for (j = 1; j <= ma; j++)
		        mrqmin_atry[j] = a[j];
        }
        for (j = 1; j <= ma; j++) {
	        for (k = 1; k <= ma; k++)
		        covar[j, k] = alpha[j, k];
	        covar[j, j] = alpha[j, j] * (1 + alambda);
	        mrqmin_oneda[j] = mrqmin_beta[j];
        }
        range = gaussj(covar, ma, mrqmin_oneda);
	    if (range != 0)
		    return range;
        for (j = 1; j <= ma; j++)
	        mrqmin_da[j] = mrqmin_oneda[j];
        if (alambda == 0.0) {		// Am done - clean up then tidy up
	        covsrt(covar, ma);
	        covsrt(alpha, ma);
	        return 0;
        }

        j = 0;
        for (l = 1; l <= ma; l++)
	        mrqmin_atry[l] = ((a[l]) + mrqmin_da[++j]);

        range = mrqcof(x, y, mrqmin_sig2i, offset, ndata, mrqmin_atry,
		        ma, covar, mrqmin_da, ref chisq);
		if (range != 0)
		    return range;

        // An accepted step divides alambda by 10 and keeps the trial curvature; a rejected step
        // multiplies it by 10 and restores the old chisq. For example, 0.001 becomes 0.0001 or
        // 0.01.
        if (chisq < mrqmin_ochisq) {
	        alambda *= 0.1f;
	        mrqmin_ochisq = chisq;
	        for (j = 1; j <= ma; j++) {
		        for (k = 1; k <= ma; k++)
			        alpha[j, k] = covar[j, k];
		        mrqmin_beta[j] = mrqmin_da[j];
	        }
	        for (l = 1; l <= ma; l++) {
		        a[l] = mrqmin_atry[l];
	        }
        }
        else {
	        alambda *= 10.0f;
	        chisq = mrqmin_ochisq;
        }

        return 0;
    }

    /// <summary>
    /// Index 0 is unused; elements 1 to 4 are overwritten with the caller's guesses at the start of
    /// each fit.
    /// </summary>
    private static float[] a_global = { 0.0f, 0.0f, 500.0f, 20.0f, 10.0f };
    private static float[] mrqmin_atry = new float[5];
    private static float[,] covar_global = new float[5, 5];
    private static float[,] alpha_global = new float[5, 5];
    private static float[] mrqmin_beta = new float[5];
    private static float[] mrqmin_da = new float[5];
    private static float[] mrqmin_oneda = new float[5];

    /// <summary>
    /// Fits the model to samples offset..offset+ndata−1, starting from parameter[1..4]. On success,
    /// parameter holds the fitted values, err_parameter their standard errors, and r2 the
    /// coefficient of determination. Each output stays OFF_VALUE until it is written.
    /// </summary>
    private static int fit_venegas(float[] x, float[] y,
                                   float stddev,
                                   int offset, int ndata,
                                   float[] parameter,
                                   float[] err_parameter,
                                   ref float r2)
    {
        int  i, kstate;
        float mrqmin_alambda;
        float mrqmin_chisq;
        float save_chisq;
        float save_alambda;

        mrqmin_chisq = 1e30f;
        mrqmin_alambda = -1.0f;
        r2 = OFF_VALUE;
        for (i = 1; i <= 4; i++) {
	        a_global[i] = parameter[i];
	        parameter[i] = OFF_VALUE;
	        err_parameter[i] = OFF_VALUE;
        }

        for (i = 0; i < MAXIT; ++i) {
	        save_chisq = mrqmin_chisq;
	        save_alambda = mrqmin_alambda;
	        kstate = mrqmin(x, y, stddev, offset, ndata, a_global, 4,
		        covar_global, alpha_global, ref mrqmin_chisq, ref mrqmin_alambda);
	        // Stops on an error, a near-zero chisq, or an accepted step that changes chisq by at
	        // most 10%. save_alambda starts at -1, so the last test cannot pass in the first
	        // iteration.
	        if (kstate != 0 || mrqmin_chisq <= 0.01f || (mrqmin_alambda < save_alambda && Mathf.Abs(save_chisq - mrqmin_chisq) / mrqmin_chisq <= 0.1))
		        break;
        }
        // A final call with alambda = 0 turns the last curvature matrix into the covariance
        // matrix.
        mrqmin_alambda = 0;
        kstate = mrqmin(x, y, stddev, offset, ndata, a_global, 4,
		        covar_global, alpha_global, ref mrqmin_chisq, ref mrqmin_alambda);
        if (kstate != 0)
	        return kstate;

	    for (i = 1; i <= 4; i++) {
		    parameter[i] = a_global[i];
            if (covar_global[i, i] < 0)
			    return -1;
		    err_parameter[i] = Mathf.Sqrt(covar_global[i, i]);

	    }

        float y_mod = 0;
        float sum_yy = 0;
        float sum_dev2 = 0;
        float sum_y = 0;
        float mean_y;

        int ToI = offset + ndata;
        for (i = offset; i < ToI; i++) {
            kstate = venegas(x[i], a_global, ref y_mod, dyda);
            if (kstate != 0)
                return kstate;
            y_mod = y[i] - y_mod;
            sum_yy += y_mod * y_mod;
            sum_y += y[i];
        }
        mean_y = sum_y / ndata;
        for (i = offset; i < ToI; i++) {
            y_mod = y[i] - mean_y;
            sum_dev2 += y_mod * y_mod;
        }
        // r2 = 1 − SSres/SStot is set only when the fit beats the mean; otherwise it stays
        // OFF_VALUE and eval rejects it. For example, SSres 2 and SStot 100 give 0.98.
        if (sum_dev2 > sum_yy)
            r2 = 1 - sum_yy / sum_dev2;

        return kstate;
    }

    private static float[] dyda = new float[5];
}
