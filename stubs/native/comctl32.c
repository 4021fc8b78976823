/* Stand-in for the Windows DLL comctl32.dll, used so that the program's
   P/Invokes run under Mono on Linux. Only the drag image list is covered;
   Mono shows no drag image, so the list just keeps count and the drag state. */
#include <stdint.h>
#include <stdlib.h>

#define CLR_NONE (-1)

typedef struct {
	int cx, cy, count, bk;
} ImageList;

static int dragging;

intptr_t ImageList_Create(int cx, int cy, int flags, int initial, int grow)
{
	ImageList *il = calloc(1, sizeof *il);

	if (il) {
		il->cx = cx;
		il->cy = cy;
		il->bk = CLR_NONE;
	}
	return (intptr_t)il;
}

int ImageList_Destroy(intptr_t himl)
{
	if (!himl)
		return 0;
	free((ImageList *)himl);
	return 1;
}

int ImageList_AddMasked(intptr_t himl, intptr_t bitmap, int mask)
{
	return himl ? ((ImageList *)himl)->count++ : -1;
}

int ImageList_SetBkColor(intptr_t himl, int bk)
{
	ImageList *il = (ImageList *)himl;
	int old;

	if (!il)
		return CLR_NONE;
	old = il->bk;
	il->bk = bk;
	return old;
}

int ImageList_BeginDrag(intptr_t himl, int index, int dx, int dy)
{
	ImageList *il = (ImageList *)himl;

	dragging = il && index >= 0 && index < il->count;
	return dragging;
}

void ImageList_EndDrag(void)
{
	dragging = 0;
}

int ImageList_DragEnter(intptr_t hwnd, int x, int y)
{
	return dragging;
}

int ImageList_DragLeave(intptr_t hwnd)
{
	return dragging;
}

int ImageList_DragMove(int x, int y)
{
	return dragging;
}

int ImageList_DragShowNolock(int show)
{
	return dragging;
}
