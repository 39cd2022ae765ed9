# make test: builds the program, the stand-ins and the tests, and runs the tests.
# make run: builds, then starts the program with the stand-ins (see README.md).
APP = src/GARVIVEXApp/bin/Debug/net48
PORT = COM1
STANDINS = LD_LIBRARY_PATH=$(CURDIR)/stubs LD_PRELOAD=$(CURDIR)/stubs/libptyioctl.so
RUNNER = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

build:
	gcc -shared -fPIC -o stubs/libAD101Device.so stubs/AD101Device.c -lX11 -lpthread
	gcc -shared -fPIC -o stubs/libptyioctl.so stubs/ptyioctl.c -ldl
	dotnet build -v q tests

test: build
	$(STANDINS) xvfb-run -a mono $(RUNNER) tests/bin/Debug/net48/GARVIVEX.Tests.dll < /dev/null

run: build start

# the serial line: a socat pair, one end where PORT points, the other on standard output
start:
	cd $(APP) && { socat -u pty,link=$(PORT),raw,echo=0 STDOUT & trap "kill $$!" EXIT; \
	sleep 1; $(STANDINS) mono GARVIVEX.exe; }

.PHONY: build test run start
