# Builds the SQL Server stand-in; `make test` starts the site on a fresh database and runs tests/.
STUB = stubs/SqlServer/SqlServer.exe

all: stub

stub: $(STUB)

$(STUB): stubs/SqlServer/SqlServer.cs
	mcs -out:$@ -r:Mono.Data.Sqlite.dll -r:System.Data.dll $<

test: stub
	@data=$$(mktemp -d); ./start $$data & pid=$$!; \
	dotnet test tests/AdminTests; rc=$$?; \
	kill $$pid; wait $$pid; rm -rf $$data; exit $$rc

clean:
	rm -f $(STUB)
	rm -rf tests/AdminTests/bin tests/AdminTests/obj

.PHONY: all stub test clean
