/*
 * Stand-in for the device's native library DeviceInternalFunctions, which cannot be had here.
 * It exports SimulatePid, a plain PID regulator worked out from the caller in src/Methods.cs
 * (Pid), so that the PID_EX block runs in the simulator. It does no autotuning.
 *
 * instanceMemory, the block's data (the byte[] PID_EX gets as args[2]), little-endian:
 *   offset  0  float        Kp         proportional gain
 *   offset  4  float        Ti         integral time, in the unit of cTime (0 turns it off)
 *   offset  8  float        Td         derivative time, in the unit of cTime
 *   offset 12  float        integral   sum of error * elapsed time
 *   offset 16  unsigned int lastTime   cTime of the previous scan
 *
 * parameters: 13 pointers to the values that Pid() names, in this order: productionMode,
 * regulationMode, error (bytes); PV, prevPV, prevPV2, prevPV3, overshootMax, prevDiff1,
 * prevDiff2, prevDiff3, initialOS, initialUS (floats). This regulator writes PV and shifts
 * the prevPV and prevDiff histories; the autotuning slots stay as they are.
 *
 * output = Kp * (e + integral / Ti - Td * (pv - previous pv) / dt), e = sp - pv.
 */
#include <string.h>

enum { PV = 3, PREV_PV, PREV_PV2, PREV_PV3, PREV_DIFF1 = 8, PREV_DIFF2, PREV_DIFF3 };

typedef struct {
    float kp;
    float ti;
    float td;
    float integral;
    unsigned int lastTime;
} PidData;

static float *slot(void **parameters, int index)
{
    return (float *)parameters[index];
}

float SimulatePid(void *instanceMemory, void **parameters, float pv, float sp,
                  unsigned char enablePid, unsigned char firstRun, unsigned int cTime)
{
    PidData data;
    float error = sp - pv;
    float diff;
    float output;
    unsigned int dt;
    int i;

    if (!enablePid)
        return 0.0f;
    memcpy(&data, instanceMemory, sizeof data);
    /* firstRun is 0 on the program's first scan: the regulator starts afresh from pv. */
    if (!firstRun) {
        data.integral = 0.0f;
        data.lastTime = cTime;
        for (i = PV; i <= PREV_PV3; i++)
            *slot(parameters, i) = pv;
        for (i = PREV_DIFF1; i <= PREV_DIFF3; i++)
            *slot(parameters, i) = 0.0f;
    }
    dt = cTime - data.lastTime;
    *slot(parameters, PREV_PV3) = *slot(parameters, PREV_PV2);
    *slot(parameters, PREV_PV2) = *slot(parameters, PREV_PV);
    *slot(parameters, PREV_PV) = *slot(parameters, PV);
    *slot(parameters, PV) = pv;
    diff = pv - *slot(parameters, PREV_PV);
    *slot(parameters, PREV_DIFF3) = *slot(parameters, PREV_DIFF2);
    *slot(parameters, PREV_DIFF2) = *slot(parameters, PREV_DIFF1);
    *slot(parameters, PREV_DIFF1) = diff;

    data.integral += error * (float)dt;
    output = error;
    if (data.ti != 0.0f)
        output += data.integral / data.ti;
    if (dt != 0)
        output -= data.td * diff / (float)dt;
    output *= data.kp;
    data.lastTime = cTime;
    memcpy(instanceMemory, &data, sizeof data);
    return output;
}
