/*
 * Calibration item indices grouped in blocks of ten; unassigned members follow the previous value,
 * so ES_Hz_Sine_V is 27.
 */
namespace SOLVIZA.SCPI
{
    enum CaliItemIndex { 
        EM_mA, EM_mV, EM_V, EM_Hz,
        ES_mA=20, ES_V, ES_Hz, ES_mV, ES_V_L, ES_V_H, ES_Hz_Sine, ES_Hz_Sine_V, 
        TM_TC_CJC=30, TM_TC_mV, TM_RTD_400, TM_RTD_4K, 
        TS_TC_mV=40, TS_RTD_400, TS_RTD_4K, 
        PM_ExtA=50, PM_ExtB, PM_ATM,
        ACDC_Volt=60,
        CC_ExtA_25=70, CC_ExtA_100, CC_ExtB_25, CC_ExtB_100,
        CO_ExtA=80, CO_ExtB
    }
}
