/*
 * Stand-in for ImeCore.dll, the native Chinese input method engine that the keyboard of
 * SOLVIZA.Windows.Forms (IMECore in Keyboard/InputPanel.cs) drives. The engine and its word
 * library are not rebuilt: a context only composes the letters typed (backspace takes one back)
 * and offers no candidates, so the keyboard's own paths commit the letters as typed. Only the
 * entry points that the managed code calls are here. Built by stubs/ImeCore/ImeCore.csproj with
 * gcc; SOLVIZA.Windows.Forms.dll.config maps the library's Windows CE path to it.
 */
#include <stdint.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_INPUT 64

typedef struct {
    uint16_t input[MAX_INPUT + 1]; /* UTF-16, as the managed side reads it */
    int length;
    uint16_t result[1];
} ime_context;

EXPORT void ImeSetWordLibraryRootDirectory(const char *directory) { (void)directory; }
EXPORT void ImeLoadResources(int forceLoad) { (void)forceLoad; }
EXPORT void ImeFreeResources(void) { }
EXPORT int ImeSaveResources(ime_context *context) { (void)context; return 0; }

EXPORT ime_context *ImeCreateContext(void)
{
    return calloc(1, sizeof(ime_context));
}

EXPORT void ImeResetContext(ime_context *context)
{
    context->length = 0;
    context->input[0] = 0;
}

/* ch comes as a one-byte character (the managed Char is marshalled as ANSI). */
EXPORT void ImeProcessKeyEx(ime_context *context, int32_t keyFlag, int32_t virtualKey, int32_t ch)
{
    (void)keyFlag;
    (void)virtualKey;
    ch &= 0xFF;
    if (ch == 8) {
        if (context->length > 0)
            context->input[--context->length] = 0;
    } else if (context->length < MAX_INPUT) {
        context->input[context->length++] = (uint16_t)ch;
        context->input[context->length] = 0;
    }
}

EXPORT int32_t ImeGetInputStringLength(ime_context *context) { return context->length; }
EXPORT uint16_t *ImeGetInputString(ime_context *context) { return context->input; }
EXPORT uint16_t *ImeGetComposeString(ime_context *context) { return context->input; }
EXPORT uint16_t *ImeGetResultString(ime_context *context) { return context->result; }
EXPORT int32_t ImeGetCandidateCount(ime_context *context) { (void)context; return 0; }

EXPORT int32_t ImeGetCandidateString(ime_context *context, int32_t index, char *buffer, int32_t length)
{
    (void)context; (void)index; (void)buffer; (void)length;
    return 0;
}

EXPORT int32_t ImeSelectCandidate(ime_context *context, int32_t index, int32_t candidatePageCount)
{
    (void)context; (void)index; (void)candidatePageCount;
    return 0;
}
